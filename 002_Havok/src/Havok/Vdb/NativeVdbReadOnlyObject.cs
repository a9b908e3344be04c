/*
 * Hosts a native reflected object under an id and flags, and tracks the managed wrappers that
 * refer to each native pointer. DisposedObjectRegistry maps a native pointer to a list of weak
 * references to wrappers. RegisterObject adds a wrapper and prunes collected entries. MarkDisposed
 * sets Disposed on every live wrapper for one pointer and drops that key. MarkAllDisposed does the
 * same for every key and then empties the registry. Because the references are weak, the registry
 * does not keep wrappers alive.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows;

namespace Havok.Vdb
{
	/// <summary>
	///  @brief Native object host.
	/// </summary>
	internal partial class NativeVdbReadOnlyObject : NativeDisposableReadOnlyObject, VdbReadOnlyObject, IIntrusiveObjectHost
	{
		/// <summary>
		/// The id is only read in this class, through the Id property.
		/// </summary>
		private ulong m_id;

		private ObjectFlags m_flags;

		public virtual ulong Id
		{
			get
			    {
			        return m_id;
			    }
		}

		public virtual ObjectFlags Flags
		{
			get
			    {
			        return m_flags;
			    }
		}

		public unsafe static NativeVdbReadOnlyObject Create(ulong id, hkReflect.RecordVar* hkobject, ObjectFlags flags)
		{
			return new NativeVdbReadOnlyObject(id, hkobject, flags);
		}

		/// <summary>
		/// Always reports failure here, so a caller must build a new object instead.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool Resurrect(ulong id, hkReflect.RecordVar* hkobject, ObjectFlags flags)
		{
			return false;
		}
	}

	/// <summary>
	/// Holds its target weakly: IsAlive turns false and Target turns null once the object is
	/// collected.
	/// </summary>
	internal class ResurrectableWeakRef : WeakReference
	{
        public static ResurrectableWeakRef Create(object obj)
		{
			return new ResurrectableWeakRef(obj);
		}

		public ResurrectableWeakRef(object obj)
		    : base(obj)
		{
		}
	}

	/// <summary>
	///  @brief Registry of objects: native ptr -> object instances.
	/// </summary>
	internal class DisposedObjectRegistry : Dictionary<long, ResurrectableWeakRefList>
	{
	    /// <summary>
		///  @brief Holds a reference to the object in a weak collection.
	    /// </summary>
		public void RegisterObject(NativeDisposableReadOnlyObject obj)
		{
	        ResurrectableWeakRefList set = null;
		    long ptr = obj.Ptr;
		    // Pointer 0 is ignored, which includes every wrapper that already reports Disposed.
		    if (ptr != 0)
		    {
		        if (!TryGetValue(ptr, out set))
		        {
		            set = ResurrectableWeakRefList.Create();
		            Add(ptr, set);
		        }
		        // Walks backwards so that RemoveAt does not shift entries not yet visited. With
		        // three entries, i goes 2, 1, 0, and removing index 2 leaves indices 0 and 1
		        // unchanged.
		        for (int i = set.Count - 1; i >= 0; i--)
		        {
		            if (!set[i].IsAlive)
		                set.RemoveAt(i);
		        }
	            // No duplicate check is made, so registering the same wrapper twice stores two
	            // weak references.
	            set.Add(ResurrectableWeakRef.Create(obj));
		    }
		}

		/// <summary>
		///  @brief Marks the object instance, associated with the pointer <paramref name="nativePtr"/>, as disposed.
		/// </summary>
		public unsafe void MarkDisposed(void* nativePtr)
		{
			ResurrectableWeakRefList set = null;
			// The pointer is cast to long to match the key taken from Ptr in RegisterObject.
			if (TryGetValue((long)nativePtr, out set))
			{
			    foreach (ResurrectableWeakRef w in set)
			    {
			        // Target is null for collected wrappers, and those are skipped.
			        object t = w.Target;
                    if (t != null)
                        ((NativeDisposableReadOnlyObject)t).Disposed = true;
			    }
				// Removing the key means a later object at the same address starts with a fresh
				// list.
				Remove((long)nativePtr);
			}
		}

		/// <summary>
		///  @brief Marks all saved instances as disposed.
		/// </summary>
		public void MarkAllDisposed()
		{
            foreach (List<ResurrectableWeakRef> l in Values)
            {
                foreach (ResurrectableWeakRef w in l)
                {
                    object t = w.Target;
                    if (t != null)
                        ((NativeDisposableReadOnlyObject)t).Disposed = true;
                }
            }
            // Cleared after the loops, because changing the dictionary while enumerating Values
            // would throw.
            Clear();
		}

		public void PurgeUnused()
		{
		}
	}

	internal class ResurrectableWeakRefList : List<ResurrectableWeakRef>, ISet, IDisposable
	{
		private bool m_dormant;

	    public static ResurrectableWeakRefList Create()
		{
			return new ResurrectableWeakRefList();
		}

		public ResurrectableWeakRefList()
		{
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool Resurrect()
		{
			// Always reports failure.
			return false;
		}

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

		private void DisposeManaged()
		{
		}

		private void DisposeUnmanaged()
		{
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.DisposeManaged();
			}
			else
			{
				this.DisposeUnmanaged();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

}
