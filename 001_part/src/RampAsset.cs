using UnityEngine;

/// <summary>
/// Settings for a colour ramp taken from the gradient. size defaults to 16.
/// </summary>
[CreateAssetMenu]
public class RampAsset : ScriptableObject
{
	public bool up = false;
	public Gradient gradient = new Gradient();
	public int size = 16;
	public bool overwriteExisting = true;
}
