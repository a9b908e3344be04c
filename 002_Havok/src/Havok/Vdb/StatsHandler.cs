/*
 * Declares the kinds of performance stats and the shape of a timer node, and relays notices: each
 * On method raises the matching event with its arguments, and does nothing when no handler is
 * attached.
 */
using System;

namespace Havok.Vdb
{
	public enum PerfStatsType
	{
		Timers,
		Memory
	}

	public interface ITimerNode
	{
		string Path { get; }

		string Name { get; }

		[Flags]
		public enum EnabledFlags
		{
			None = 0,
			Default = 1
		}
	}

	public interface IMemoryNode
	{
	}

	/// <summary>
	///   <para>Hands on the changes of the performance stats to whoever listens.</para>
	/// </summary>
	public class StatsHandler
	{
		public event Action<PerfStatsType> TimerNodesCleared;

		public event Action<PerfStatsType, ITimerNode> TimerNodeChanged;

		public void OnTimerNodesCleared(PerfStatsType type)
		{
			TimerNodesCleared?.Invoke(type);
		}

		public void OnTimerNodeChanged(PerfStatsType type, ITimerNode node)
		{
			TimerNodeChanged?.Invoke(type, node);
		}
	}
}
