using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using Havok.Vdb;

namespace Havok.Vdb
{
	/// <summary>
	///   <para>SetupInfo is used to return the values of the struct SetupInfo, which contains information about the connection between the Visual Debugger server and client.</para>
	/// </summary>
	internal class SetupInfoImpl : SetupInfo
	{
		/// <summary>
		///   <para>A value corresponding to the protocol version of the Visual Debugger.</para>
		/// </summary>
		internal int _Protocol;

		/// <summary>
		///   <para>The minimum protocol of the Visual Debugger, which the server has to match in order for the connection to be approved.</para>
		/// </summary>
		internal int _MinProtocol;

		/// <summary>
		///   <para>The version number for the SDK of the Visual Debugger.</para>
		/// </summary>
		internal int _SdkVersion;

		/// <summary>
		///   <para>The operating system of the Visual Debugger.</para>
		/// </summary>
		internal string _PlatformString;

		/// <summary>
		///   <para>The compiler string of the Visual Debugger.</para>
		/// </summary>
		internal string _CompilerString;

		/// <summary>
		///   <para>The pointer size of the Visual Debugger.</para>
		/// </summary>
		internal int _PointerSize;

		/// <summary>
		///   <para>The endianness of the Visual Debugger.</para>
		/// </summary>
		internal bool _IsLittleEndian;

		/// <summary>
		///   <para>Returns the Visual Debugger protocol.</para>
		/// </summary>
		/// <returns>
		///   <para>protocol</para>
		/// </returns>
		public virtual int Protocol
		{
			get
			    {
			        return _Protocol;
			    }
		}

		/// <summary>
		///   <para>Returns the Visual Debugger minimum protocol.</para>
		/// </summary>
		/// <returns>
		///   <para>minimum_protocol</para>
		/// </returns>
		public virtual int MinProtocol
		{
			get
			{
				return _MinProtocol;
			}
		}

		/// <summary>
		///   <para>Returns the Visual Debugger version number of the Native Havok Library.</para>
		/// </summary>
		/// <returns>
		///   <para>version_number</para>
		/// </returns>
		public virtual int SdkVersion
		{
			get
			{
				return _SdkVersion;
			}
		}

		/// <summary>
		///   <para>Returns the operating system used by the Visual Debugger.</para>
		/// </summary>
		/// <returns>
		///   <para>operatingsystem</para>
		/// </returns>
		public virtual string PlatformString
		{
			get
			{
				return _PlatformString;
			}
		}

		/// <summary>
		///   <para>Returns the compiler used by the Visual Debugger.</para>
		/// </summary>
		/// <returns>
		///   <para>compiler</para>
		/// </returns>
		public virtual string CompilerString
		{
			get
			{
				return _CompilerString;
			}
		}

		/// <summary>
		///   <para>Returns the pointer size used by the Visual Debugger.</para>
		/// </summary>
		/// <returns>
		///   <para>pointer_size</para>
		/// </returns>
		public virtual int PointerSize
		{
			get
			{
				return _PointerSize;
			}
		}

		/// <summary>
		///   <para>Checks if the Visual Debugger server uses little endian.</para>
		/// </summary>
		/// <returns>
		///   <para>true if the Visual Debugger uses little endian or false if it doesn't</para>
		/// </returns>
		public virtual bool IsLittleEndian
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _IsLittleEndian;
			}
		}

	}

}
