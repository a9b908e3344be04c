/*
 * A 40-byte layout for monitor stream frame information. Only one long field is declared, and the
 * Size attribute reserves the rest of the bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Havok.Vdb;

[StructLayout(LayoutKind.Sequential, Size = 40)]
[NativeCppClass]
internal struct hkMonitorStreamFrameInfo
{
	private long m_data;

	[SpecialName]
	public unsafe static void CopyFrom(hkMonitorStreamFrameInfo* target, hkMonitorStreamFrameInfo* source)
	{
		Module1.copyMonitorStreamFrameInfo(target, source);
	}

	[SpecialName]
	public unsafe static void Destroy(hkMonitorStreamFrameInfo* target)
	{
		// Passes the struct's address to the native string-pointer destroy call.
		Module1.destroyStringPtr((hkStringPtr*)target);
	}
}
