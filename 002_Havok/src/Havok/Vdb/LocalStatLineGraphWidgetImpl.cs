/*
 * Creates the native local stat line graph widget on demand, when Installed is first set to true
 * while no widget exists. Every set then stores the flag and calls UpdateBackend. The 560 raw
 * bytes are constructed in place, and the finally block frees them only if construction threw.
 * InitCustomWidget follows each creation attempt; the notifier subclass uses it to send a
 * property-changed notification.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using Havok.Vdb;

namespace Havok.Vdb
{
	internal class LocalStatLineGraphWidgetImpl : RenderWidgetImpl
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
				// A false set keeps any existing widget; allocation happens only for a true set
				// with no widget.
				if ((this.m_widget == null) && value)
				{
					hkgVdbLocalStatLineGraphWidget* memory = (hkgVdbLocalStatLineGraphWidget*)Module1.allocLocalStatLineGraphWidget(560UL);
					bool constructed = false;
					hkgVdbLocalStatLineGraphWidget* widget;
					try
					{
						if (memory != null)
						{
							widget = Module1.constructLocalStatLineGraphWidget(memory);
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
						// Reached only when the constructor threw. A null allocation skips this,
						// and m_widget stays null.
						if (!constructed)
						{
							Module1.freeLocalStatLineGraphWidget(memory, 560UL);
						}
					}
					this.m_widget = (hkgVdbWidget*)widget;
					this.InitCustomWidget();
				}
				// Stored, and the backend updated, whether or not a widget now exists.
				this._Installed = value;
				this.UpdateBackend();
			}
		}

		internal unsafe LocalStatLineGraphWidgetImpl(RenderSurface surface, hkgVdbWidgetManager* manager, string name, int handle)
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

	internal partial class LocalStatLineGraphWidgetNotifier : LocalStatLineGraphWidgetImpl
	{
	    protected override void InitCustomWidget()
	    {
	    	OnPropertyChanged( null, null );
	    }
	}

}
