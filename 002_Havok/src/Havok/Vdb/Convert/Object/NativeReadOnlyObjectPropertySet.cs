using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Havok.Vdb.Convert.Object
{
	/// <summary>
	///   <para>Reads a native reflected record: its address, type id and type name.</para>
	/// </summary>
	internal class NativeReadOnlyObjectPropertySet : NativeReadOnlyObjectBase, Havok.Vdb.Object
	{
		private unsafe hkReflect.RecordVar* m_record;

		public unsafe NativeReadOnlyObjectPropertySet(hkReflect.RecordVar* hkobject, [MarshalAs(UnmanagedType.U1)] bool isDormant)
		{
			m_record = hkobject;
			IsDormant = isDormant;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override unsafe bool Resurrect(hkReflect.RecordVar* hkobject, [MarshalAs(UnmanagedType.U1)] bool isDormant)
		{
			m_record = hkobject;
			IsDormant = isDormant;
			return true;
		}

		public unsafe long Ptr
		{
			get { return m_record != null ? (long)m_record->m_addr : 0; }
		}

		public unsafe long Type
		{
			get { return m_record != null ? m_record->m_type : 0; }
		}

		public unsafe string TypeName
		{
			get { return m_record != null && m_record->m_typeName != null ? new string(m_record->m_typeName) : "[Unknown]"; }
		}

		/// <summary>
		///   <para>The stand-in record carries no fields, so there are no properties to read.</para>
		/// </summary>
		public IReadOnlyDictionary<string, IProperty> Properties
		{
			get { return new Dictionary<string, IProperty>(); }
		}

		public IReadOnlyDictionary<string, IProperty> RawProperties
		{
			get { return new Dictionary<string, IProperty>(); }
		}

		public override string ToString()
		{
			return TypeName;
		}
	}
}
