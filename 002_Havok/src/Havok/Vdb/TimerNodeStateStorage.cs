using System.Collections.Concurrent;
using Havok.Vdb;

namespace Havok.Vdb
{
	internal class TimerNodeState
	{
		private ITimerNode.EnabledFlags m_enabled;

		private System.Windows.Media.Color m_color;

		public ITimerNode.EnabledFlags Enabled
		{
		    get { return m_enabled; }
		    set { m_enabled = value; }
		}

		public System.Windows.Media.Color Color
		{
		    get { return m_color; }
		    set { m_color = value; }
		}

	}

	internal class TimerNodeStateStorage
	{
		private StatsHandler m_handler;

		private PerfStatsType m_type;

		private ConcurrentDictionary<string, TimerNodeState> m_timerPathToStateMap;

		private static readonly object s_hueLock = new object();

	    public TimerNodeStateStorage(StatsHandler handler, PerfStatsType type)
		{
		    m_handler = handler;
		    m_type = type;
		    m_timerPathToStateMap = new ConcurrentDictionary<string, TimerNodeState>();
		}

		public TimerNodeState GetOrCreateTimerState(ITimerNode node)
		{
		    var path = node.Path + node.Name;
		    return m_timerPathToStateMap.GetOrAdd(path, CreateDefaultTimerStateInternal);
		}

		/// <summary>
		/// Remove all the state
		/// </summary>
		public void ClearAllState()
		{
		    m_timerPathToStateMap.Clear();
		    m_handler.OnTimerNodesCleared(m_type);
		}

		/// <summary>
		/// Notify handler that the state of one of the timer nodes has been updated.
		/// </summary>
		/// <param name="node"></param>
		public void NotifyTimerNodeChanged(ITimerNode node)
		{
		    m_handler.OnTimerNodeChanged(m_type, node);
		}

		/// <summary>
		/// Returns a default timer state to use for nodes we don't know about
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		private static TimerNodeState CreateDefaultTimerStateInternal(string path)
		{
		    var res = new TimerNodeState();
		    res.Enabled = ITimerNode.EnabledFlags.Default;
            uint packedColor;
            lock (s_hueLock)
            {
                packedColor = Module1.packHsvaAsArgb(Module1.nextHue * 0.00390625f, .6f, 1, 1);
                Module1.nextHue = (Module1.nextHue + 77) % 256;
            }
		    res.Color = Module1.colorFromArgb(packedColor);
		    return res;
		}

	}

}
