using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;

namespace Havok.Vdb
{
	/// <summary>
	///   <para>The Error class contains information about all error codes.</para>
	/// </summary>
	public sealed class Error
	{
		/// <summary>
		///   <para>The error type for when a process has timed out while waiting for a connection.</para>
		/// </summary>
		public static int NetworkConnectionTimedOut;

		static Error()
		{
			Error.NetworkConnectionTimedOut = 23;
		}

		public unsafe static void SetTypeIsEnabled(int type, [MarshalAs(UnmanagedType.U1)] bool enabled)
		{
			hkVdbDefaultErrorFilter* filter = Module1.getDefaultErrorFilter();
			if (filter != null)
			{
				Module1.setErrorEnabled(filter, (hkVdbError.Enum)type, enabled);
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe static bool IsTypeEnabled(int type)
		{
			hkVdbDefaultErrorFilter* filter = Module1.getDefaultErrorFilter();
			if (filter != null)
			{
				return Module1.isErrorEnabled(filter, (hkVdbError.Enum)type) != 0u;
			}
			return true;
		}

		/// <summary>
		///   <para>Sets whether an Id is enabled or disabled as an error source. </para>
		/// </summary>
		/// <param name="id">error id </param>
		/// <param name="enabled">enable or disable </param>
		public unsafe static void SetIsEnabled(uint id, [MarshalAs(UnmanagedType.U1)] bool enabled)
		{
			hkVdbDefaultErrorFilter* filter = Module1.getDefaultErrorFilter();
			if (filter != null)
			{
				Module1.setErrorEnabled(filter, id, enabled);
			}
		}

		/// <summary>
		///   <para>Checks whether an error id is enabled as an error source or not.</para>
		/// </summary>
		/// <param name="id">error id to check </param>
		/// <returns>
		///   <para>true if the error id is enabled as an error source </para>
		/// </returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe static bool IsEnabled(uint id)
		{
			hkVdbDefaultErrorFilter* filter = Module1.getDefaultErrorFilter();
			if (filter != null)
			{
				return Module1.isErrorEnabled(filter, id) != 0u;
			}
			return true;
		}
	}

}
