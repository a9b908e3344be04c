/*
 * Abstract base for read-only property sets over native reflected records. The static Create
 * returns a NativeReadOnlyObjectPropertySet built with the given dormant flag. Subclasses
 * implement Resurrect, which takes a record pointer and a dormant flag, while this base only
 * stores IsDormant.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Havok.Vdb;
using Havok.Vdb.Convert.Object;

namespace Havok.Vdb
{
	internal abstract class NativeReadOnlyObjectBase : IReadOnlyObjectPropertySet
	{
		private bool m_dormant;

		public static unsafe NativeReadOnlyObjectPropertySet Create(hkReflect.RecordVar* hkobject, [MarshalAs(UnmanagedType.U1)] bool isDormant)
		{
			return new NativeReadOnlyObjectPropertySet(hkobject, isDormant);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe abstract bool Resurrect(hkReflect.RecordVar* hkobject, [MarshalAs(UnmanagedType.U1)] bool isDormant);

		public virtual bool IsDormant
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_dormant;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				m_dormant = value;
			}
		}
	}

}
