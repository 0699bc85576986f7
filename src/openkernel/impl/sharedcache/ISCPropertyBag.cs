/*
 * Declares a typed property bag node for the shared cache. Values of several types are stored and
 * read back under string keys, and the whole bag can be turned into XML bytes and rebuilt from
 * them.
 */
using System;
using com.dalrilia.openkernel.sharedcache;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.impl.sharedcache
{	
	///<summary>
	/// Extends IOKSharedCacheNode with an interface that can be saved to XML
	///</summary>
	public interface ISCPropertyBag : IOKSharedCacheNode
	{
		void PutElement(String key, String _value);
		void PutElement(String key, int _value);
		void PutElement(String key, double _value);
		void PutElement(String key, XPDateTime _value);
		void PutElement(String key, Object[] _value);
		void PutElement(String key, Object[][] _value);
		/// <summary>
		/// Bags can nest, because a bag is itself one of the value types.
		/// </summary>
		void PutElement(String key, ISCPropertyBag _value);
		String GetElementAsString(String key);
		int GetElementAsInt(String key);
		double GetElementAsDouble(String key);
		XPDateTime GetElementAsDateTime(String key);
		Object[] GetElementAsArrayID(String key);
		Object[][] GetElementAsArray2D(String key);
		ISCPropertyBag GetElementAsISCPropertyBag(String key);
		/// <summary>
		/// SaveToXML and LoadFromXML form a pair, and a byte array is the only form in which this
		/// interface exposes the XML.
		/// </summary>
		byte[] SaveToXML();
		void LoadFromXML(byte[] xmlBytes);
	}
}
