/*
 * Two wrappers that answer the same reflection-style queries (pointer, type, type name,
 * properties) by forwarding them to an inner object. NativeVdbLiveObject always forwards to its
 * tweakable object. NativeDisposableReadOnlyObject forwards only while its Disposed flag is clear;
 * once the flag is set, it returns fixed fallback values instead of touching the inner object. The
 * flag is set from outside, for example by DisposedObjectRegistry, so a caller holding a wrapper
 * still gets answers after its native object has gone.
 */
using System;
using System.Collections.Generic;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Xaml;

namespace Havok.Vdb
{
	internal partial class NativeVdbLiveObject : VdbLiveObject
	{
		/// <summary>
		/// Every query on this class is answered by this object with no null or disposal check, so
		/// it must be set before any member is used.
		/// </summary>
		private TweakableObject m_tweakable;

		public override string ToString()
		{
            return m_tweakable.ToString();
		}

		public virtual long Ptr
		{
			get
			    {
			        return m_tweakable.Ptr;
			    }
		}

		public virtual long Type
		{
			get
			    {
			        return m_tweakable.Type;
			    }
		}

		public virtual string TypeName
		{
			get
			    {
			        return m_tweakable.TypeName;
			    }
		}

		public virtual IReadOnlyDictionary<string, IProperty> Properties
		{
			get
			    {
			        return m_tweakable.Properties;
			    }
		}

		public virtual IReadOnlyDictionary<string, IProperty> RawProperties
		{
			get
			    {
	           	         return m_tweakable.RawProperties;
			    }
		}

		public virtual ulong Id
		{
			get
			    {
			        return m_tweakable.Id;
			    }
		}

		public virtual bool IsAlive
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_tweakable.IsAlive;
			}
		}
	}

	internal partial class NativeDisposableReadOnlyObject : Object, IResurrectableObject
	{
		/// <summary>
		/// Once true, every query below returns a fallback and never reads m_nativeObject.
		/// </summary>
		private bool m_disposed;

		private bool m_dormant;

		/// <summary>
		///  @brief Holds a reference to the native object.
		/// </summary>
		protected Object m_nativeObject;

		public override string ToString()
		{
			// After disposal this yields an empty string rather than a null.
			return m_disposed ? "" : m_nativeObject.ToString();
		}

		public virtual long Ptr
		{
			get
			    {
			    	// A disposed wrapper reports pointer 0, and
			    	// DisposedObjectRegistry.RegisterObject skips pointer 0, so a disposed wrapper
			    	// cannot be registered again.
			    	return m_disposed ? 0 : m_nativeObject.Ptr;
			    }
		}

		public virtual long Type
		{
			get
			    {
			    	return m_disposed ? 0 : m_nativeObject.Type;
			    }
		}

		public virtual string TypeName
		{
			get
			    {
			        return m_disposed ? "[Unknown]" : m_nativeObject.TypeName;
			    }
		}

		public virtual IReadOnlyDictionary<string, IProperty> Properties
		{
			get
			    {
			        // A new empty dictionary is built on each call after disposal, so callers may
			        // enumerate the result without a null check.
			        return m_disposed ? new Dictionary<string, IProperty>() : m_nativeObject.Properties;
			    }
		}

		public virtual IReadOnlyDictionary<string, IProperty> RawProperties
		{
			get
			    {
			        return m_disposed ? new Dictionary<string, IProperty>() : m_nativeObject.RawProperties;
			    }
		}

		public bool Disposed
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_disposed;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				m_disposed = value;
			}
		}

		public unsafe static NativeDisposableReadOnlyObject Create(hkReflect.RecordVar* hkobject)
		{
			return new NativeDisposableReadOnlyObject(hkobject);
		}

		/// <summary>
		/// This base version never resurrects and always reports failure.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool Resurrect(hkReflect.RecordVar* hkobject)
		{
		    return false;
		}

		/// <summary>
		/// Stored but not read anywhere in this class.
		/// </summary>
		public virtual bool IsDormant
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_dormant;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				m_dormant = value;
			}
		}
	}

}
