using System.ComponentModel;

namespace Havok.Vdb
{
	public class RenderSurface
	{
	}

	/// <summary>
	///   <para>A widget drawn on a render surface by the native widget manager. Installing it creates its native widget, and the backend follows the installed state.</para>
	/// </summary>
	internal abstract class RenderWidgetImpl : INotifyPropertyChanged
	{
		protected unsafe hkgVdbWidget* m_widget;

		protected unsafe hkgVdbWidgetManager* m_manager;

		protected bool _Installed;

		public event PropertyChangedEventHandler PropertyChanged;

		private RenderSurface m_surface;

		private string m_name;

		private int m_handle;

		internal unsafe RenderWidgetImpl(RenderSurface surface, hkgVdbWidgetManager* manager, string name, int handle)
		{
			m_surface = surface;
			m_manager = manager;
			m_name = name;
			m_handle = handle;
		}

		public abstract bool Installed { get; set; }

		/// <summary>
		///   <para>Marks the native widget installed or not, and keeps the manager's count of installed widgets.</para>
		/// </summary>
		protected unsafe void UpdateBackend()
		{
			if (m_widget == null)
			{
				return;
			}
			int installed = _Installed ? 1 : 0;
			if (m_manager != null)
			{
				m_manager->m_numInstalled += installed - m_widget->m_installed;
			}
			m_widget->m_installed = installed;
		}

		protected void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			PropertyChanged?.Invoke(this, e);
		}
	}

	internal partial class StatLineGraphWidgetNotifier
	{
		internal unsafe StatLineGraphWidgetNotifier(RenderSurface surface, hkgVdbWidgetManager* manager, string name, int handle)
			: base(surface, manager, name, handle)
		{
		}
	}

	internal partial class LocalStatLineGraphWidgetNotifier
	{
		internal unsafe LocalStatLineGraphWidgetNotifier(RenderSurface surface, hkgVdbWidgetManager* manager, string name, int handle)
			: base(surface, manager, name, handle)
		{
		}
	}

	internal partial class LocalLiveStatLineGraphWidgetNotifier
	{
		internal unsafe LocalLiveStatLineGraphWidgetNotifier(RenderSurface surface, hkgVdbWidgetManager* manager, string name, int handle)
			: base(surface, manager, name, handle)
		{
		}
	}
}
