/*
 * Wraps one SCPropertyBag as a cache whose keys are either a String or an Object[]. A String names
 * an entry in the top bag; an Object[] of Strings names a path through nested bags. GetElement,
 * PutElement and RemoveElement all walk that path through GetLastContainerBag. Reads and removes
 * stop at the first missing bag, while puts create the missing bags along the way. Null keys, null
 * values and keys of any other type throw.
 */
using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.sharedcache;

namespace com.dalrilia.openkernel.impl.sharedcache
{
	public class InternalCache : IInternalCache
	{
		ISCPropertyBag m_bag;

		public InternalCache()
		{
			m_bag	= new SCPropertyBag();
		}
		
		public virtual bool IsEmpty()
		{
			return (m_bag.GetSize() == 0);
		}

		public virtual bool ContainsKey( Object key  )
		{
			// PutElement rejects null values, so a null result here can only mean the key is
			// absent.
			return (GetElement( key ) != null);
		}

		public virtual bool ContainsValue( Object cacheValue )
		{
			return m_bag.ContainsValue( cacheValue );
		}
		
		public virtual Object GetElement( Object key )
		{
			if( key == null )
			{
				throw new XPNullPointerException( "InternalCache.GetElement(): The key cannot be a null value." );
			}

			if( key is Object[] )
			{
				Object[] keys = (Object[])key;
				// Example: {"a","b","c"} reads key "c" from the bag stored under "b" inside the
				// bag stored under "a". If either bag is missing, the result is null rather than
				// an exception.
				ISCPropertyBag container = GetLastContainerBag( keys, true );

				if( container == null )
				{
					return null;
				}
				
				String key2	= GetLastContainerBagKey( keys );
				return container.GetElement( key2 );
			}
			
			if( key is String )
			{
				return m_bag.GetElement( (String)key );
			}

			throw new XPIllegalArgumentException( "InternalCache.GetElement(): Invalid key type passed in.  Key must be of type String or Object[]." );
		}

		public virtual void PutElement( Object key, Object cacheValue )
		{	
			if( key == null )
			{
				throw new XPNullPointerException( "InternalCache.PutElement(): The key cannot be a null value." );
			}
			if( cacheValue == null )
			{
				throw new XPNullPointerException( "InternalCache.PutElement(): The value cannot be a null value." );
			}
			
			if( key is Object[] )
			{
				Object[] keys = (Object[])key;
				// Missing intermediate bags are created here, so {"a","b","c"} on an empty cache
				// first adds a bag at "a" holding a bag at "b", then stores "c". The cast on the
				// put below reaches the IOKSharedCacheNode PutElement that takes an Object value,
				// which SCPropertyBag implements.
				ISCPropertyBag container	= GetLastContainerBag( keys, false );
				String key2	= GetLastContainerBagKey( keys );
				((IOKSharedCacheNode)container).PutElement( key2, cacheValue );
				return;
			}
			
			if( key is String )
			{
				((IOKSharedCacheNode)m_bag).PutElement( (String)key, cacheValue );
				return;
			}
			
			throw new XPIllegalArgumentException( "InternalCache.PutElement(): Invalid key type passed in.  Key must be of type String or Object[]." );
		}

		public virtual void RemoveElement( Object key )
		{
			if( key == null )
			{
				throw new XPNullPointerException( "InternalCache.RemoveElement(): The key cannot be a null value." );
			}
			
			if( key is Object[] )
			{
				Object[] keys = (Object[])key;
				ISCPropertyBag container	= GetLastContainerBag( keys, true );
				
				if( container != null )
				{
					String key2	= GetLastContainerBagKey( keys );
					container.RemoveElement( key2 );
				}
				return;
			}
				
			if( key is String )
			{
				m_bag.RemoveElement( (String)key );
				return;
			}
						
			throw new XPIllegalArgumentException( "InternalCache.RemoveElement(): Invalid key type passed in.  Key must be of type String or Object[]." );
		}

		/// <summary>
		/// Counts only top-level entries; a nested bag counts as one entry.
		/// </summary>
		public virtual int GetSize()
		{
			return m_bag.GetSize();
		}

		public virtual void Clear()
		{
			m_bag.Clear();
		}
		
		public virtual IXPEnumerator GetKeys()
		{
			return m_bag.GetKeys();
		}
		
		public virtual IXPEnumerator GetElements()
		{
			return m_bag.GetElements();
		}
		
		/// <summary>
		/// Every element except the last must be a String naming a nested bag, and a one-element
		/// array returns the top bag itself. If an intermediate key holds a value that is not a
		/// bag, the bag's cast throws.
		/// </summary>
		private ISCPropertyBag GetLastContainerBag( Object[] keys, bool breakIfNotFound )
		{
			if( keys.Length == 0 )
			{
				throw new XPIllegalArgumentException( "InternalCache.GetLastContainerBag(): Invalid Object[] key.  The array of keys had a zero length. The array must have at least one element." );
			}

			ISCPropertyBag currentNode = m_bag;
			
			for( int i = 0; i < (keys.Length - 1); i++ )
			{
				String thisKey = (String)keys[i];

				ISCPropertyBag container	= currentNode.GetElementAsISCPropertyBag( thisKey );

				if( container == null )
				{
					if( breakIfNotFound )
					{
						return null;
					}
					
					container	= new SCPropertyBag();
					currentNode.PutElement( thisKey, container );
				}
				currentNode = container;
			}

			return currentNode;
		}
				
		private String GetLastContainerBagKey( Object[] keys )
		{
			return (String)keys[keys.Length - 1];
		}
			
	}
}
