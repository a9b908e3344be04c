namespace Havok.Vdb
{
	public class DisplayOptionsSetEventArgs : System.EventArgs
	{
	}

	public struct Aabb
	{
	}

	public enum Handedness
	{
		Right,
		Left
	}

	public enum BackfaceCulling
	{
		None,
		Clockwise,
		CounterClockwise
	}

	/// <summary>
	///   <para>Facts about the connection between the Visual Debugger server and client.</para>
	/// </summary>
	public interface SetupInfo
	{
	}

	public class WorkEstimateUpdatedEventArgs : System.EventArgs
	{
	}
}
