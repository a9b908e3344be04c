/*
 * A timer node with no native tree or node that takes its identity from a full path string. The
 * string is split at its last slash into Path (including the slash) and Name, and that pair is
 * then used as the key for the shared state.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Havok.Vdb;

namespace Havok.Vdb
{
	internal class TimerNodeProxy : TimerNode
	{
		protected string _Path;

		protected string _Name;

		public TimerNodeProxy(TimerNodeStateStorage stateStorage, string fullPathAndName)
		    : base(stateStorage)
		{
		    _Path = "";
		    _Name = "";
		    bool constructed = false;
		    try
		    {
			    if (fullPathAndName != null)
			    {
			        // For "A/B/C", lastSlash is 3, so _Path is "A/B/" and _Name is "C". With no
			        // slash, the whole string is the name. A null input leaves both empty.
			        int lastSlash = fullPathAndName.LastIndexOf('/');
			        if (lastSlash != -1)
			        {
			            int startOfName = lastSlash + 1;
			            _Path = fullPathAndName.Substring(0, startOfName);
			            _Name = fullPathAndName.Substring(startOfName);
			        }
			        else
			        {
			            _Name = fullPathAndName;
			        }
			    }

			    // The state lookup must come after the split, because its key is Path plus Name.
			    m_state = stateStorage.GetOrCreateTimerState(this);
			    constructed = true;
            }
            finally
            {
                // If the split or the state lookup throws, the base is disposed before the
                // exception propagates.
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
		}

		public override string Path
		{
			get
			{
				return _Path;
			}
		}

		public override string Name
		{
			get
			{
				return _Name;
			}
		}

	}

}
