namespace Havok.Vdb
{
	internal partial class TimerNode
	{
		public virtual unsafe string Name
		{
			get { return m_node != null ? new string(m_node->m_name) : ""; }
		}

		/// <summary>
		///   <para>Finds the node at pathToNode, a '/'-separated path that starts with this node's own name, as Path + pathToNode names it.</para>
		/// </summary>
		public virtual unsafe ITimerNode FindChild(string pathToNode)
		{
			string[] names = pathToNode.Split('/');
			hkMonitorStreamAnalyzer.Node* node = m_node;
			if (node == null || names[0] != Name)
			{
				return null;
			}
			for (int i = 1; i < names.Length && node != null; i++)
			{
				node = node->m_firstChild;
				while (node != null && new string(node->m_name) != names[i])
				{
					node = node->m_nextSibling;
				}
			}
			return node != null ? new TimerNode(m_stateStorage, m_tree, node) : null;
		}

		/// <summary>
		///   <para>The names of the node's ancestors, root first, each followed by '/'; the node's own name is not part of it.</para>
		/// </summary>
		protected static unsafe string ConstructPath(hkMonitorStreamAnalyzer.Node* node)
		{
			string path = "";
			for (hkMonitorStreamAnalyzer.Node* parent = node != null ? node->m_parent : null; parent != null; parent = parent->m_parent)
			{
				path = new string(parent->m_name) + "/" + path;
			}
			return path;
		}
	}
}
