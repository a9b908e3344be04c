/*
 * Holds display options (up vector, unit size, display bounds, handedness, backface culling, and
 * whether only defaults were set) as a plain property bag. Each virtual property reads or writes
 * its own backing field with no checks and no change notification. The parameterless constructor
 * leaves every field at its type's default value.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;

namespace Havok.Vdb
{
	public class DisplayOptionsImpl : DisplayOptionsSetEventArgs
	{
		private Vector m_up;

		private float m_unitSize;

		private Aabb m_displayBounds;

		private Handedness m_handedness;

		private BackfaceCulling m_backfaceCulling;

		private bool m_onlyDefaultOptionsSet;

		public virtual Vector Up
		{
			get
			    {
			        return m_up;
			    }
			set
			    {
			        m_up = value;
			    }
		}

		public virtual float UnitSize
		{
			get
			    {
			        return m_unitSize;
			    }
			set
			    {
			    	m_unitSize = value;
			    }
		}

		public virtual Aabb DisplayBounds
		{
			get
			    {
			    	return m_displayBounds;
			    }
			set
			    {
			    	m_displayBounds = value;
			    }
		}

		public virtual Handedness Handedness
		{
			get
			    {
			    	return m_handedness;
			    }
			set
			    {
			    	m_handedness = value;
			    }
		}

		public virtual BackfaceCulling BackfaceCulling
		{
			get
			    {
			    	return m_backfaceCulling;
			    }
			set
			    {
			    	m_backfaceCulling = value;
			    }
		}

		public virtual bool OnlyDefaultOptionsSet
		{
			// The U1 marshalling makes this flag cross to native code as a single byte instead of
			// the default four-byte Win32 BOOL.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_onlyDefaultOptionsSet;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				m_onlyDefaultOptionsSet = value;
			}
		}


		public DisplayOptionsImpl()
		{
		}
	}

}
