using System.Collections.Generic;

namespace Havok.Vdb
{
	/// <summary>
	///   <para>A native object seen through reflection: its address, type and properties.</para>
	/// </summary>
	public interface Object
	{
		long Ptr { get; }

		long Type { get; }

		string TypeName { get; }

		IReadOnlyDictionary<string, IProperty> Properties { get; }

		IReadOnlyDictionary<string, IProperty> RawProperties { get; }
	}

	public interface IProperty
	{
	}

	public interface VdbLiveObject : Object
	{
	}

	public interface VdbReadOnlyObject : Object
	{
	}

	/// <summary>
	///   <para>A live object whose properties can be tweaked while the server runs.</para>
	/// </summary>
	public interface TweakableObject : Object
	{
		ulong Id { get; }

		bool IsAlive { get; }
	}

	public interface IResurrectableObject
	{
	}

	public interface IIntrusiveObjectHost
	{
	}

	public interface ISet
	{
	}

	public interface IReadOnlyObjectPropertySet
	{
	}

	[System.Flags]
	public enum ObjectFlags
	{
		None = 0
	}
}
