using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Havok.Vdb.Convert.Stream.Reader
{
	/// <summary>
	///   <para>A class attaching reading position to a byte vector which is used to allow moving around within a chunk of memory using the class's functions. The NativeStreamReader implementation allows us to read in the values from the native VDB-pack files that were converted to managed data.</para>
	/// </summary>
	internal partial class NativeStreamReader : System.IO.UnmanagedMemoryStream
	{
		protected unsafe byte* m_data;

		protected int m_size;

		private void FinalizeNative()
		{
			this.dispose();
		}

		private unsafe void dispose()
		{
			Module1.setThreadMemoryContext(Module1.getMemoryContext());
			Module1.freeStreamBuffer(this.m_data, this.m_size);
			this.m_data = null;
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.FinalizeNative();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				try
				{
					this.dispose();
				}
				finally
				{
					base.Dispose(false);
				}
			}
		}
	}

}
