using System;
using UnityEngine;
using TMPro;

public class AdjustTimeScale : MonoBehaviour
{
    private TextMeshProUGUI textMesh;

    // Start is called before the first frame update
    void Start()
    {
        textMesh = GetComponent<TextMeshProUGUI>();
    }

    // Update is called once per frame
    void Update()
    {

        if (Input.GetAxis("Mouse ScrollWheel") > 0)
        {
            // Scrolling up stops adding once the scale reaches 1. Scrolling down only subtracts at
            // 0.2 or more, which gives a floor near 0.1.
            if (Time.timeScale < 1f)
            {
                Time.timeScale += 0.1f;
            }
            // Scaling the fixed step with the time scale keeps 50 steps per real second, e.g. 0.5
            // gives 0.01 s.
            Time.fixedDeltaTime = 0.02f * Time.timeScale;

            if (textMesh != null)
            {
                textMesh.text = "Time Scale : " + Math.Round(Time.timeScale, 2);
            }
        }

        else if (Input.GetAxis("Mouse ScrollWheel") < 0)
        {
            if (Time.timeScale >= 0.2f)
            {
                Time.timeScale -= 0.1f;
            }
            Time.fixedDeltaTime = 0.02f * Time.timeScale;

            if (textMesh != null)
            {
                textMesh.text = "Time Scale : " + Math.Round(Time.timeScale, 2);

            }
        }
    }

    private void OnApplicationQuit() {
        // reset its time scale for the editor
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.02f;
    }

}
