/*
 * Two 8-byte handle layouts, one for tokens and one for ids. Each declares a single long field and
 * routes copying and destruction through its own pair of native calls, so neither copies or frees
 * its field in managed code.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Havok.Vdb;

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct NativeTokenHandle
{
	private long m_data;

	[SpecialName]
	public unsafe static void CopyFrom(NativeTokenHandle* target, NativeTokenHandle* source)
	{
		Module1.copyTokenHandle(target, source);
	}

	[SpecialName]
	public unsafe static void Destroy(NativeTokenHandle* target)
	{
		Module1.destroyTokenHandle(target);
	}
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct NativeIdHandle
{
	private long m_data;

	[SpecialName]
	public unsafe static void CopyFrom(NativeIdHandle* target, NativeIdHandle* source)
	{
		// The copy is made by the native id-handle routine, not by a managed field copy.
		Module1.copyIdHandle(target, source);
	}

	[SpecialName]
	public unsafe static void Destroy(NativeIdHandle* target)
	{
		Module1.destroyIdHandle(target);
	}
}
