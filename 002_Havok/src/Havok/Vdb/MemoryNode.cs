/*
 * Owns a native memory statistics entry through m_node and releases it on disposal: the entry is
 * destroyed if present, its memory is freed, and the pointer is then cleared. Both Dispose paths
 * run the same release.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Havok.Vdb;

namespace Havok.Vdb
{
	internal partial class MemoryNode : IMemoryNode, IDisposable
	{
		protected StatsHandler m_handler;

		protected unsafe hkMemorySystem.MemoryStatistics.Entry* m_node;

		private void FinalizeNative()
		{
			this.dispose();
		}

		private unsafe void dispose()
		{
			// Selects the module memory context on this thread before the native destroy and free
			// calls.
			Module1.setThreadMemoryContext(Module1.getMemoryContext());
			if (this.m_node != null)
			{
				Module1.destroyMemoryStatisticsEntry(this.m_node, 1u);
			}
			Module1.freeMemoryStatisticsEntry(this.m_node, 1);
			this.m_node = null;
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.dispose();
			}
			else
			{
				this.dispose();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			// Release has already happened, so the finalizer is suppressed.
			GC.SuppressFinalize(this);
		}
	}
}
