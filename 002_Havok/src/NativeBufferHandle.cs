/*
 * An 8-byte layout for a native buffer handle. Copying and destruction go through native calls,
 * and the field is never read directly.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Havok.Vdb;

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct NativeBufferHandle
{
	private long m_data;

	[SpecialName]
	public unsafe static void CopyFrom(NativeBufferHandle* target, NativeBufferHandle* source)
	{
		// The copy is done by native code, not by copying the field.
		Module1.copyBufferHandle(target, source);
	}

	[SpecialName]
	public unsafe static void Destroy(NativeBufferHandle* target)
	{
		Module1.destroyBufferHandle(target);
	}
}
