using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Havok.Vdb;
using System.Windows.Media;

namespace Havok.Vdb
{
	internal partial class TimerNode : ITimerNode, IDisposable
	{
		protected TimerNodeStateStorage m_stateStorage;

		protected TimerNodeState m_state;

		protected unsafe hkVdbStatsDeprecatedTree* m_tree;

		protected unsafe hkMonitorStreamAnalyzer.Node* m_node;

		protected IList<ITimerNode> _Children;

		protected IList<float> _ThreadData;

		protected IList<uint> _ThreadDataCount;

		public unsafe TimerNode(TimerNodeStateStorage stateStorage, hkVdbStatsDeprecatedTree* rootTree, hkMonitorStreamAnalyzer.Node* node)
		{
		    m_stateStorage = stateStorage;
		    m_tree = rootTree;
		    m_node = node;
		    // GetOrCreateTimerState reads Path and Name, so m_node must be assigned before this
		    // call.
		    m_state = stateStorage.GetOrCreateTimerState(this);

		    if (rootTree != null)
		    {
		        // Balanced by removeReference in dispose. A null tree takes no reference, and
		        // dispose skips it.
		        Module1.addReference((hkReferencedObject*)rootTree);
		    }
		}

        public unsafe TimerNode(TimerNodeStateStorage stateStorage, hkVdbStatsDeprecatedTree* tree)
        {
            m_stateStorage = stateStorage;
            m_tree = tree;
            // Here the node is the root of the given tree.
            m_node = (hkMonitorStreamAnalyzer.Node*)Module1.getTreeRoot(tree);
            m_state = stateStorage.GetOrCreateTimerState(this);

            if (tree != null)
            {
                Module1.addReference((hkReferencedObject*)tree);
            }
        }

		/// <summary>
		/// m_state is left unset for a subclass to assign once its own Path and Name can be read,
		/// as TimerNodeProxy does.
		/// </summary>
		protected unsafe TimerNode(TimerNodeStateStorage stateStorage)
		{
		    m_stateStorage = stateStorage;
		    m_tree = null;
		    m_node = null;
		}

		private void FinalizeNative()
		{
			this.dispose();
		}

		private unsafe void dispose()
		{
			Module1.setThreadMemoryContext(Module1.getMemoryContext());
			if (this.m_tree != null)
			{
				Module1.removeReference((hkReferencedObject*)this.m_tree);
			}
			this.m_tree = null;
		}

		#region ITimerNode Interface

		public virtual unsafe string Path
		{
            get { return ConstructPath(m_node); }
		}

		public unsafe virtual float ValueSum
		{
			get
			{
                // A node with no native data, such as a proxy, reports 0.
                return m_node != null ? Module1.sumNodeValues(m_node) : 0;
			}
		}

        public unsafe virtual uint CountSum
        {
            get
            {
                return m_node != null ? Module1.sumNodeCounts(m_node) : 0;
            }
        }

		public virtual ITimerNode.EnabledFlags Enabled
		{
			get
			{
                return m_state.Enabled;
			}

			set
			{
                // Comparing first keeps repeated writes of the same value from notifying the
                // handler.
                if (m_state.Enabled != value)
                {
                    m_state.Enabled = value;
                    m_stateStorage.NotifyTimerNodeChanged(this);
                }
			}
		}

		public virtual Color Color
		{
			get
			{
				return m_state.Color;
			}

			set
			{
				if (m_state.Color != value)
                {
                    m_state.Color = value;
                    m_stateStorage.NotifyTimerNodeChanged(this);
                }
			}
		}

		public virtual ITimerNode FindOrCreateChild(string pathToNode)
		{
            var foundChild = FindChild(pathToNode);
            if (foundChild == null)
            {
                // For a Path of "A/" and pathToNode "B", this creates a proxy with Path "A/" and
                // Name "B". The proxy has no native node, so its sums are 0.
                foundChild = new TimerNodeProxy(m_stateStorage, Path + pathToNode);
            }
            return foundChild;
		}

		#endregion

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
}
