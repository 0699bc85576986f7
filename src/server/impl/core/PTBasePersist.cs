using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.core
{
	/// <summary>
	/// Base for objects whose state can be written to and read from a property bag. Subclasses
	/// supply Serialize; this class wraps it with the dirty flag, the object's synchronize lock and
	/// XML conversion, and every public operation logs a failure and rethrows it wrapped in an
	/// XPException.
	/// </summary>
	public abstract class PTBasePersist : PTBase, IPTPersist
	{
		private static readonly OpenLogger logger = OpenLogService.GetLogger (PortalLogComponents.Core, typeof(PTBasePersist));
		
		/// <summary>
		/// Unsaved-change flag, read and written only while holding GetSynchronizeLock(), so a
		/// derived class that returns a shared lock object shares this guard as well.
		/// </summary>
		private bool m_Dirty;

		protected PTBasePersist ()
		{
		}

		#region IPTPersist Members

		/// <summary>
		/// Virtual so a derived class can keep another dirty flag in step. Any failure, including
		/// one from acquiring the lock, is logged and rethrown as an XPException.
		/// </summary>
		public virtual void SetDirty (bool value)
		{
			try {
				lock (GetSynchronizeLock()) {
					m_Dirty = value;
				}
			} catch (System.Exception e) {				
				string trace = Global.DescribeFuncForError (e, "PTBasePersist.SetDirty", "value", value);
				logger.Warn (e, trace);
				throw XPException.GetInstance (trace, e);
			}
		}

		/// <summary>
		/// Reads the flag under the same lock as SetDirty, so a caller never sees a value from
		/// halfway through a Load.
		/// </summary>
		public virtual bool GetDirty ()
		{			
			try {
				lock (GetSynchronizeLock()) {
					return m_Dirty;
				}
			} catch (System.Exception e) {
				string trace = Global.DescribeFuncForError (e, "PTBasePersist.GetDirty");
				logger.Warn (e, trace);
				throw XPException.GetInstance (trace, e);
			}
		}

		/// <summary>
		/// Writes state through Serialize with storing set to true. The dirty flag is left as it
		/// is, so saving does not by itself count as persisting the object.
		/// </summary>
		public void Save (IXPPropertyBag bag)
		{
			try {
				lock (GetSynchronizeLock()) {
					Serialize (bag, true);
				}
			} catch (System.Exception e) {
				string trace = Global.DescribeFuncForError (e, "PTBasePersist.Save", "bag", bag);
				logger.Warn (e, trace);
				throw XPException.GetInstance (trace, e);
			}
		}

		/// <summary>
		/// Serialize and SetDirty(false) run under one lock, so no other thread can mark the object
		/// dirty between reading the state and clearing the flag. Clearing comes after the read, so
		/// changes the read itself flags are discarded. SetDirty is virtual, so an override also
		/// clears any flag it keeps in step. If Serialize throws, the flag is left as it was.
		/// </summary>
		public void Load (IXPPropertyBag bag)
		{
			try {
				lock (GetSynchronizeLock()) {
					Serialize (bag, false);
					SetDirty (false);
				}
			} catch (System.Exception e) {
				string trace = Global.DescribeFuncForError (e, "PTBasePersist.Load", "bag", bag);
				logger.Warn (e, trace);
				throw XPException.GetInstance (trace, e);
			}
		}

		/// <summary>
		/// Builds a fresh bag for each call, so nothing left over from an earlier save ends up in
		/// the XML. The format number is passed straight to the bag.
		/// </summary>
		public string SaveToXML (int nXMLFormat)
		{
			try {
				IXPPropertyBag bag = PortalObjectsFactory.CreatePropertyBag ();
				Save (bag);
				return bag.SaveToXML (nXMLFormat);
			} catch (System.Exception e) {
				string trace = Global.DescribeFuncForError (e, "PTBasePersist.SaveToXML", "nXMLFormat", nXMLFormat);
				logger.Warn (e, trace);
				throw XPException.GetInstance (trace, e);
			}
		}

		/// <summary>
		/// Parses into a fresh bag first, so malformed XML fails before Load touches this object's
		/// state. On success the object ends up clean, because Load clears the dirty flag.
		/// </summary>
		public void LoadFromXML (string bstrXML)
		{
			try {
				IXPPropertyBag bag = PortalObjectsFactory.CreatePropertyBag ();
				bag.LoadFromXML (bstrXML);
				Load (bag);
			} catch (System.Exception e) {
				string trace = Global.DescribeFuncForError (e, "PTBasePersist.LoadFromXML", "bstrXML", bstrXML);
				logger.Warn (e, trace);
				throw XPException.GetInstance (trace, e);
			}
		}

		#endregion
		/// <summary>
		/// Abstract member function to serialize object status using PropertyBag
		/// </summary>
		/// <param name="bag"> a <code>PTPropertyBag</code> object for save and load.</param>
		/// <param name="storing">specify this operation is saving or loading.</param>	
		abstract public void Serialize (IXPPropertyBag bag, bool storing);

		#region Static Utility functions for serializing persistent data
		
		/// <summary>
		/// Static utility function to save <code>integer</code> value in IXPPropertyBag
		/// </summary>
		/// <param name="bag">an <code>IXPPropertyBag</code> object for save</param>
		/// <param name="name">Name string for <code>integer</code> value. 
		/// </param>
		/// <param name="value"><code>integer</code> value to be saved in IXPPropertyBag.
		/// </param>
		/// <include file="includes/PTREMARKS.xml" path='//REMARK[@id="gen_core_1"]'/>
		public static void PXINT_SAVE (IXPPropertyBag bag, string name, int value)
		{
			bag.Write (name, value);
		}
		
		/// <summary>
		/// Static utility function to load <code>integer</code> value from IXPPropertyBag
		/// </summary>
		/// <param name="bag">an <code>IXPPropertyBag</code> object for load.</param>
		/// <param name="name">Name string for <code>integer</code> value. 
		/// </param>
		/// <param name="defaultvalue">default value for load.</param>
		/// <returns>
		/// 	the <code>integer</code> value to be loaded from IXPPropertyBag.
		/// </returns>
		/// <include file="includes/PTREMARKS.xml" path='//REMARK[@id="gen_core_2"]'/>
		public static int PXINT_LOAD (IXPPropertyBag bag, string name, int defaultvalue)
		{
			// A missing entry yields the caller's default. Only a present entry is read as an int.
			if (bag.ReadAsObject (name) == null)
				return defaultvalue;

			// when reading a value that didn't exist (not sure if this could
			// actually happen here), MSXML returns 0, so reverted back to that
			// behavior.
			int retval = bag.ReadAsInt (name);
			return retval;
		}
		
		/// <summary>
		/// Static utility function to save <code>String</code> value in IXPPropertyBag
		/// </summary>
		/// <param name="bag">an <code>IXPPropertyBag</code> object for save.
		/// </param>
		/// <param name="name">Name string for <code>String</code> value. 
		/// </param>
		/// <param name="value"><code>String</code> value to be saved in IXPPropertyBag.
		/// </param>
		/// <include file="includes/PTREMARKS.xml" path='//REMARK[@id="gen_core_3"]'/>
		public static void PXSTRING_SAVE (IXPPropertyBag bag, string name, string value)
		{
			// Null and empty strings are both skipped, so neither one reaches the bag. On load
			// they come back as the default PXSTRING_LOAD is given, so an empty string cannot be
			// told apart from an unset one.
			if (value != null && !value.Equals ("")) {
				bag.Write (name, value);
			}
		}	

		/// <summary>
		/// Static utility function to load <code>String</code> value from IXPPropertyBag
		/// </summary>
		/// <param name="bag">an <code>IXPPropertyBag</code> object for load.
		/// </param>
		/// <param name="name">Name string for <code>String</code> value. 
		/// </param>
		/// <param name="defaultvalue">default value for load.
		/// </param>
		/// <returns>
		/// 	the <code>String</code> value to be loaded from IXPPropertyBag.
		/// </returns>
		/// <include file="includes/PTREMARKS.xml" path='//REMARK[@id="gen_core_4"]'/>
		public static string PXSTRING_LOAD (IXPPropertyBag bag, string name, string defaultvalue)
		{
			// Only a null read falls back to the default. A stored value is returned as it is.
			string retvalue = bag.ReadAsString (name);
			return retvalue == null ? defaultvalue : retvalue;
		}
		
		/// <summary>
		/// Static utility function to save <code>XPDateTime</code> value in IXPPropertyBag
		/// </summary>
		/// <param name="bag">an <code>IXPPropertyBag</code> object for save.
		/// </param>
		/// <param name="name">Name string for <code>XPDateTime</code> value. 
		/// </param>
		/// <param name="value"><code>XPDateTime</code> value to be saved in IXPPropertyBag.
		/// </param>
		/// <include file="includes/PTREMARKS.xml" path='//REMARK[@id="gen_core_5"]'/>
		public static void PXDATE_SAVE (IXPPropertyBag bag, string name, XPDateTime value)
		{
			// saving null date objects isn't supported, so check and leave the
			// property bag unchanged if value is null.
			if (value != null) {
				// The bag is left unchanged for a null date, so a later PXDATE_LOAD gives back its
				// default.
				bag.Write (name, value);
			}
		}
		
		/// <summary>
		/// Static utility function to load <code>XPDateTime</code> value from IXPPropertyBag
		/// </summary>
		/// <param name="bag">an <code>IXPPropertyBag</code> object for load.
		/// </param>
		/// <param name="name">Name string for <code>XPDateTime</code> value. 
		/// </param>
		/// <param name="defaultvalue">default value for load.
		/// </param>
		/// <returns>
		/// 	the <code>XPDateTime</code> value to be loaded from IXPPropertyBag.
		/// </returns>
		/// <include file="includes/PTREMARKS.xml" path='//REMARK[@id="gen_core_6"]'/>
		public static XPDateTime PXDATE_LOAD (IXPPropertyBag bag, string name, XPDateTime defaultvalue)
		{
			// A missing entry gives the caller's default, which may itself be null.
			XPDateTime retvalue = bag.ReadAsXPDateTime (name);
			return retvalue == null ? defaultvalue : retvalue;
		}
		
		/// <summary>
		/// Static utility function to save <code>IPTPersist</code> value in IXPPropertyBag.
		/// This function creates another property bag and call the specific child object's
		/// Save function to load its status to this extra property bag.
		/// Then it saves this extra property bag as the paratmeter <code>name</code> value.
		/// </summary>
		/// <param name="bag">an <code>IXPPropertyBag</code> object for save.
		/// </param>
		/// <param name="name">Name string for specific <code>IPTPersist</code> child object. 
		/// </param>
		/// <param name="value"><code>IPTPersist</code> value to be saved in IXPPropertyBag.
		/// </param>
		/// <include file="includes/PTREMARKS.xml" path='//REMARK[@id="gen_core_7"]'/>
		public static void PXOBJECT_SAVE (IXPPropertyBag bag, string name, IPTPersist value)
		{
			// A null child writes nothing, and PXOBJECT_LOAD then leaves the target object as it
			// was. A non-null child is saved into its own bag, which is nested under the name.
			if (null != value) {
				IXPPropertyBag childbag = PortalObjectsFactory.CreatePropertyBag ();
				value.Save (childbag);
				bag.Write (name, childbag);
			}
		}
		
		/// <summary>
		/// Static utility function to load <code>IPTPersist</code> value to this method parameter.
		/// This function creates another property bag and load the sub bag value with 
		/// parameter <code>name</code>. Then call the int object's Load function to
		/// load its status from this computed property bag.
		/// </summary>
		/// <param name="bag">an <code>IXPPropertyBag</code> object for load.
		/// </param>
		/// <param name="name">Name string for <code>IPTPersist</code> value. 
		/// </param>
		/// <param name="value">an <code>IPTPersist</code> object.
		/// </param>
		/// <include file="includes/PTREMARKS.xml" path='//REMARK[@id="gen_core_8"]'/>
		public static void PXOBJECT_LOAD (IXPPropertyBag bag, string name, IPTPersist value)
		{
			// No null check is made on the value. It is only dereferenced when a nested bag exists
			// under the name.
			IXPPropertyBag childbag = bag.ReadAsIXPPropertyBag (name);
			// Do not touch value object, keep the original contents
			if (childbag != null) {
				// Load clears the child's dirty flag after restoring it.
				value.Load (childbag);
			}
		}
		
		/// <summary>
		/// Static utility function to save <code>IXPPropertyBag</code> value in IXPPropertyBag.
		/// </summary>
		/// <param name="bag">an <code>IXPPropertyBag</code> object for save.
		/// </param>
		/// <param name="name">Name string for specific <code>IXPPropertyBag</code> value. 
		/// </param>
		/// <param name="value"><code>IXPPropertyBag</code> value to be saved in IXPPropertyBag.
		/// </param>
		/// <include file="includes/PTREMARKS.xml" path='//REMARK[@id="gen_core_9"]'/>
		public static void PXPROPERTYBAG_SAVE (IXPPropertyBag bag, string name, IXPPropertyBag value)
		{
			// A null bag writes nothing.
			if (value != null) {
				bag.Write (name, value);
			}
		}
		
		/// <summary>
		/// Static utility function to load <code>IXPPropertyBag</code> from parameter.
		/// </summary>
		/// <param name="bag">an <code>IXPPropertyBag</code> object for load.
		/// </param>
		/// <param name="name">Name string for specific <code>IXPPropertyBag</code> child object. 
		/// </param>
		/// <param name="defaultBag">defauilt <code>IXPPropertyBag</code> object.
		/// </param>
		/// <returns>
		/// 	the <code>IXPPropertyBag</code> value to be loaded from IXPPropertyBag.
		/// </returns>
		/// <include file="includes/PTREMARKS.xml" path='//REMARK[@id="gen_core_10"]'/>
		public static IXPPropertyBag PXPROPERTYBAG_LOAD (IXPPropertyBag bag, string name, IXPPropertyBag defaultBag)
		{
			// The result is a clone, so later changes to it do not reach the source bag. The
			// default, however, is returned as the same reference that was passed in.
			IXPPropertyBag bagClone = bag.ReadAsIXPPropertyBag (name);
			return bagClone == null ? defaultBag : bagClone.Clone ();				
		}
		
		/// <summary>
		/// Static utility function to save <code>Object[][]</code> value in IXPPropertyBag
		/// </summary>
		/// <param name="bag">an <code>IXPPropertyBag</code> object for save.
		/// </param>
		/// <param name="name">Name string for <code>Object[][]</code> value. 
		/// </param>
		/// <param name="value"><code>Object[][]</code> value to be saved in IXPPropertyBag.
		/// </param>
		/// <include file="includes/PTREMARKS.xml" path='//REMARK[@id="gen_core_11"]'/>
		public static void PXARRAY2D_SAVE (IXPPropertyBag bag, string name, object [][] value)
		{
			// Null and zero-length outer arrays are both skipped, so an empty 2D array loads back
			// as the caller's default.
			if (value != null && value.Length > 0) {
				bag.Write (name, value);
			}
		}
		
		/// <summary>
		/// Static utility function to load <code>Object[][]</code> value from IXPPropertyBag
		/// </summary>
		/// <param name="bag">an <code>IXPPropertyBag</code> object for load.
		/// </param>
		/// <param name="name">Name string for <code>Object[][]</code> value. 
		/// </param>
		/// <param name="defaultvalue">default value for load.
		/// </param>
		/// <returns>
		/// 	the <code>Object[][]</code> value to be loaded from IXPPropertyBag.
		/// </returns>
		/// <include file="includes/PTREMARKS.xml" path='//REMARK[@id="gen_core_12"]'/>
		public static object [][] PXARRAY2D_LOAD (IXPPropertyBag bag, string name, object [][] defaultvalue)
		{
			object [][] retvalue = bag.ReadAsObject2DArray (name);
			return retvalue == null ? defaultvalue : retvalue;
		}	

		/// <summary>
		/// Static utility function to save <code>Object[]</code> value in IXPPropertyBag
		/// </summary>
		/// <param name="bag">an <code>IXPPropertyBag</code> object for save.
		/// </param>
		/// <param name="name">Name string for <code>Object[]</code> value. 
		/// </param>
		/// <param name="value"><code>Object[]</code> value to be saved in IXPPropertyBag.
		/// </param>
		/// <include file="includes/PTREMARKS.xml" path='//REMARK[@id="gen_core_13"]'/>
		public static void PXARRAY1D_SAVE (IXPPropertyBag bag, string name, object [] value)
		{
			// Unlike the 2D case, an empty array is still written. Only null is skipped.
			if (value != null) {
				bag.Write (name, value);
			}
		}
		
		/// <summary>
		/// Static utility function to load <code>Object[]</code> value from IXPPropertyBag
		/// </summary>
		/// <param name="bag">an <code>IXPPropertyBag</code> object for load.
		/// </param>
		/// <param name="name">Name string for <code>Object[]</code> value. 
		/// </param>
		/// <param name="defaultvalue">default value for load.
		/// </param>
		/// <returns>
		/// 	the <code>Object[]</code> value to be loaded from IXPPropertyBag.
		/// </returns>
		/// <include file="includes/PTREMARKS.xml" path='//REMARK[@id="gen_core_14"]'/>
		public static object [] PXARRAY1D_LOAD (IXPPropertyBag bag, string name, object [] defaultvalue)
		{
			// Only a null read gives the default.
			object [] retvalue = bag.ReadAsObject1DArray (name);
			return retvalue == null ? defaultvalue : retvalue;
		}
		
		#endregion
	}
}
