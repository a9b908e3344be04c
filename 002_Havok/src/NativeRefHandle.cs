/*
 * An 8-byte layout for a native reference handle. Copy and destroy are both delegated to native
 * calls rather than done on the field.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Havok.Vdb;

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct NativeRefHandle
{
	private long m_data;

	[SpecialName]
	public unsafe static void CopyFrom(NativeRefHandle* target, NativeRefHandle* source)
	{
		Module1.copyRefHandle(target, source);
	}

	[SpecialName]
	public unsafe static void Destroy(NativeRefHandle* target)
	{
		Module1.destroyRefHandle(target);
	}
}
