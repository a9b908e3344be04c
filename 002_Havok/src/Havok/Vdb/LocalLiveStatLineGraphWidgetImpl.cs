/*
 * Creates the native local live stat line graph widget on demand, when Installed is first set to
 * true while no widget exists. Every set then stores the flag and calls UpdateBackend. The widget
 * is allocated as 560 raw bytes and constructed in place; if the constructor throws, the finally
 * block frees those bytes. InitCustomWidget runs right after each creation attempt, and the
 * notifier subclass uses it to raise a property-changed notification.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using Havok.Vdb;

namespace Havok.Vdb
{
	internal class LocalLiveStatLineGraphWidgetImpl : RenderWidgetImpl
	{
		public unsafe override bool Installed
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _Installed;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				// Setting false never frees an existing widget; only a true set with no widget
				// allocates.
				if ((this.m_widget == null) && value)
				{
					hkgVdbLocalLiveStatLineGraphWidget* memory = (hkgVdbLocalLiveStatLineGraphWidget*)Module1.allocLocalLiveStatLineGraphWidget(560UL);
					bool constructed = false;
					hkgVdbLocalLiveStatLineGraphWidget* widget;
					try
					{
						if (memory != null)
						{
							widget = Module1.constructLocalLiveStatLineGraphWidget(memory);
							constructed = true;
						}
						else
						{
							widget = null;
							constructed = true;
						}
					}
					finally
					{
						// constructed is still false only if the constructor call threw, so the
						// raw memory is released before the exception propagates. A null
						// allocation counts as handled and leaves m_widget null, so the next true
						// set tries again.
						if (!constructed)
						{
							Module1.freeLocalLiveStatLineGraphWidget(memory, 560UL);
						}
					}
					this.m_widget = (hkgVdbWidget*)widget;
					this.InitCustomWidget();
				}
				// The flag is stored and the backend updated even when allocation failed.
				this._Installed = value;
				this.UpdateBackend();
			}
		}

		internal unsafe LocalLiveStatLineGraphWidgetImpl(RenderSurface surface, hkgVdbWidgetManager* manager, string name, int handle)
		    : base(surface, manager, name, handle)
		{
		}

		protected virtual void InitCustomWidget()
		{
		}
	}

}

namespace Havok.Vdb
{

	internal partial class LocalLiveStatLineGraphWidgetNotifier : LocalLiveStatLineGraphWidgetImpl
	{
	    /// <summary>
	    /// Passing null for both arguments raises a single general change notification after the
	    /// widget exists.
	    /// </summary>
	    protected override void InitCustomWidget()
	    {
	    	OnPropertyChanged( null, null );
	    }
	}

}
