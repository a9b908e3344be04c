/*
 * Constructors for three partial classes: the live object keeps the tweakable object it wraps, and
 * the disposable read-only object builds its native reader from a record as not dormant; the VDB
 * read-only object passes the record to its base and keeps an id and flags.
 */
namespace Havok.Vdb
{
	internal partial class NativeVdbLiveObject
	{
		public NativeVdbLiveObject(TweakableObject tweakable)
		{
			m_tweakable = tweakable;
		}
	}

	internal partial class NativeDisposableReadOnlyObject
	{
		public unsafe NativeDisposableReadOnlyObject(hkReflect.RecordVar* hkobject)
		{
			m_nativeObject = NativeReadOnlyObjectBase.Create(hkobject, false);
		}
	}

	internal partial class NativeVdbReadOnlyObject
	{
		public unsafe NativeVdbReadOnlyObject(ulong id, hkReflect.RecordVar* hkobject, ObjectFlags flags)
			: base(hkobject)
		{
			m_id = id;
			m_flags = flags;
		}
	}
}
