using System;

namespace com.dalrilia.openkernel.cache
{
	/// <summary> XPWeakReference is a wrapper for the weak reference feature of Java.Lang.Ref.
	/// The http://java.sun.com/j2se/1.4/docs/api/index.html brief explanations of the
	/// different types of references are:
	/// <p>
	/// Strong
	/// A strong reference is the type of reference that Java programmers are the most
	/// familiar with. By default, all object references are strong references. An object
	/// that has a strong reference to it will never be reclaimed by the garbage collector.
	/// <p>
	/// Soft
	/// Soft references are reasonably strong. Objects having soft references to them will
	/// not be reclaimed by the garbage collector unless memory becomes limited.
	/// <p>
	/// Weak
	/// A weak reference is a fairly weak type of reference. Objects who are reachable 
	/// only by weak reference will be collected by the garbage collector when the garbage 
	/// collector runs.
	/// <p>
	/// Phantom
	/// Phantom references are the weakest type of reference object. An object which is
	/// reachable only by phantom reference may be reclaimed at any time.
	/// <p>
	/// Soft, weak, and phantom references are all good to use with caches because although
	/// they prevent an object from hanging around in memory they don't require the program
	/// to explicitly check whether the object has been collected. This separation of object
	/// use from the details of reachability makes it easy to use the pointers resiliently.
	/// <p>
	/// XPWeakReference does not use the ReferenceQueue at this time as it does not need to
	/// watch for the collection of hard to tell when an object is being reclaimed.  If Soft is
	/// used, this mechanism may have undesireable performance impact.  
	/// <p>
	/// </summary>
	public class XPWeakReference
	{
		/// <summary>
		/// Holds the target through a System.WeakReference, so this wrapper never keeps the object
		/// alive by itself.
		/// </summary>
		private System.WeakReference referent;
		
		/// <summary>
		/// The referent may be collected at any time after this returns, so callers of Get must
		/// always be ready for null.
		/// </summary>
		public XPWeakReference(object weakRef)
		{
			referent = new System.WeakReference(weakRef);
		}
		
		/// <summary>
		/// Returns null once the target has been collected or after Clear; each call may give a
		/// different answer, so read it once into a local and test that.
		/// </summary>
		public virtual object Get()
		{
            return referent.Target;
		}
		
        /// <summary>
        /// Drops the target without waiting for collection, so later Get calls return null even
        /// while other strong references keep the object alive.
        /// </summary>
        public virtual void Clear()
        {
		    referent.Target = (object)null;
        }
    }
}
