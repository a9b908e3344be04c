using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using Havok.Vdb;

namespace Havok.Vdb
{
	/// <summary>
	///   <para>An implementation of widget that displays a line graph. This widget displays any data (as opposed to just performance data) from the current Visual Debugger local data. In addition, as long as a Data window is present for the inspected object, the inspector sets the line graph to be synchronized to the positions of the data points in said Data window.</para>
	/// </summary>
	internal class StatLineGraphWidgetImpl : RenderWidgetImpl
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
				if ((this.m_widget == null) && value)
				{
					hkgVdbStatLineGraphWidget* memory = (hkgVdbStatLineGraphWidget*)Module1.allocStatLineGraphWidget(560UL);
					bool constructed = false;
					hkgVdbStatLineGraphWidget* widget;
					try
					{
						if (memory != null)
						{
							widget = Module1.constructStatLineGraphWidget(memory);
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
						if (!constructed)
						{
							Module1.freeStatLineGraphWidget(memory, 560UL);
						}
					}
					this.m_widget = (hkgVdbWidget*)widget;
					this.InitCustomWidget();
				}
				this._Installed = value;
				this.UpdateBackend();
			}
		}

		internal unsafe StatLineGraphWidgetImpl(RenderSurface surface, hkgVdbWidgetManager* manager, string name, int handle)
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

	/// <summary>
	///   <para>An implementation of widget that displays a line graph. This widget displays any data (as opposed to just performance data) from the current Visual Debugger local data. In addition, as long as a Data window is present for the inspected object, the inspector sets the line graph to be synchronized to the positions of the data points in said Data window.</para>
	/// </summary>
	internal partial class StatLineGraphWidgetNotifier : StatLineGraphWidgetImpl
	{
	    protected override void InitCustomWidget()
	    {
	    	OnPropertyChanged( null, null );
	    }
	}

}
