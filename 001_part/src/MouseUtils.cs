using UnityEngine;

public static class MouseUtils
{
    /// <summary>
    /// The origin is distanceFromCamera ahead of the camera under the cursor, and the direction
    /// continues the line from the camera through it.
    /// </summary>
    public static Ray GetMouseRayFromCamera(float spread, float distanceFromCamera)
    {
        var camera = Camera.main;

        var cameraPos = camera.transform.position;
		
		// Calculate origin with mouse pos with fixed distance
        var targetPos2 = Input.mousePosition;
        targetPos2.z = distanceFromCamera;

        var targetPos = camera.ScreenToWorldPoint(targetPos2);

        var forwardDir = (targetPos - cameraPos).normalized;

        return new Ray(targetPos, forwardDir);
    }
}
