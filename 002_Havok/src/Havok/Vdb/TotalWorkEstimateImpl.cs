using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows;
using Havok.Vdb;

namespace Havok.Vdb
{
	/// <summary>
	///   <para>The TotalWorkEstimate is a callback object which is used to tell the visual debugger backend about the state and progress of some long-lived task (like loading a file or building an acceleration structure). Different callbacks are triggered once a piece of work of some task is completed. This is not the same as giving a percentage, but the total work estimate contains members which let you perform the math necessary in a straightforward and simple way.</para>
	/// </summary>
	internal partial class TotalWorkEstimateImpl : WorkEstimateUpdatedEventArgs, IDisposable
	{
		/// <summary>
		///   <para>The number of pieces of work completed in the overall task.</para>
		/// </summary>
		private uint m_completedWorkItems;

		/// <summary>
		///   <para>The estimated number of pieces of work in the overall task.</para>
		/// </summary>
		private uint m_estimatedWorkItems;

		/// <summary>
		///   <para>The time left in seconds for the overall task to be complete.</para>
		/// </summary>
		private double m_estimatedTimeRemaining;

		/// <summary>
		///   <para>A user facing string describing the task, e.g.: "Loading file X"</para>
		/// </summary>
		private string m_message;

		/// <summary>
		///   <para>This flag indicates if the user of the callback can cancel this task.</para>
		/// </summary>
		private bool m_canCancel;

		/// <summary>
		///   <para>A native instance of TotalWorkEstimate.</para>
		/// </summary>
		public unsafe hkVdbProgressReporter* m_reporter;

        public unsafe TotalWorkEstimateImpl(hkVdbProgressReporter* reporter, [MarshalAs(UnmanagedType.U1)] bool canCancel)
		{
            m_reporter = reporter;
            Module1.addReference((hkReferencedObject*)m_reporter);
            this.CanCancel = canCancel;
        }

		private void FinalizeNative()
		{
			this.dispose();
		}

		private unsafe void dispose()
		{
			Module1.setThreadMemoryContext(Module1.getMemoryContext());
			if (m_reporter != null)
			{
				Module1.removeReference((hkReferencedObject*)m_reporter);
			}
			m_reporter = null;
		}

		/// <summary>
		///   <para>The number of pieces of work completed in the overall task.</para>
		/// </summary>
		/// <returns>
		///   <para>r</para>
		/// </returns>
		public virtual uint CompletedWorkItems
		{
			get
			    {
			        return m_completedWorkItems;
			    }
			set
			    {
			    	m_completedWorkItems = value;
			    }
		}

		/// <summary>
		///   <para>The estimated number of pieces of work in the overall task.</para>
		/// </summary>
		/// <returns>
		///   <para>r</para>
		/// </returns>
		public virtual uint EstimatedWorkItems
		{
			get
			    {
			    	return m_estimatedWorkItems;
			    }
			set
			    {
			    	m_estimatedWorkItems = value;
			    }
		}

		/// <summary>
		///   <para>The time left in seconds for the overall task to be complete.</para>
		/// </summary>
		/// <returns>
		///   <para>estimated time remaining in seconds</para>
		/// </returns>
		public virtual double EstimatedTimeRemaining
		{
			get
			    {
			    	return m_estimatedTimeRemaining;
			    }
			set
			    {
			    	m_estimatedTimeRemaining = value;
			    }
		}

		/// <summary>
		///   <para>A user facing string describing the task, for example, the string "Loading file X".</para>
		/// </summary>
		/// <returns>
		///   <para>a string describing the task</para>
		/// </returns>
		public virtual string Message
		{
			get
			    {
			        return m_message;
			    }
			set
			    {
			    	m_message = value;
			    }
		}

		/// <summary>
		///   <para>This flag indicates if the user of the callback can cancel this task. For instance, you should be able to cancel the task of building acceleration structures, but you should not be able to cancel the task of loading a snapshot. </para>
		/// </summary>
		/// <returns>
		///   <para>true if the task can be cancelled or false if the task cannot be cancelled</para>
		/// </returns>
		public virtual bool CanCancel
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_canCancel;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				m_canCancel = value;
			}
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
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	///   <para>The Clock class contains static functions that return different clock values.</para>
	/// </summary>
	public sealed class Clock
	{
		/// <summary>
		///   <para>Retrieves the current tick count.</para>
		/// </summary>
		/// <returns>
		///   <para>The number of ticks.</para>
		/// </returns>
		public static ulong GetTickCount()
		{
			return Module1.getTickCount();
		}

		/// <summary>
		///   <para>Retrieves the number of ticks per second.</para>
		/// </summary>
		/// <returns>
		///   <para>The number of ticks per second.</para>
		/// </returns>
		public static ulong GetTicksPerSecond()
		{
			return Module1.getTicksPerSecond();
		}
	}
}
