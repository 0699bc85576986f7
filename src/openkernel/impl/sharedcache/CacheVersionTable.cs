/*
 * Tracks a version value for each cache key. When a key is deleted, its last version moves to a
 * second table, where GetVersion can still read it until ClearDeletedVersions or Clear runs. Every
 * method locks this instance, so no reader sees a key partway through moving between the two
 * tables.
 */
using System;

using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.impl.sharedcache
{
	public class CacheVersionTable
	{
		private IInternalCache m_versionTable;
		private IInternalCache m_deletedVersions;
		
		/// <summary>
		/// This is a boxed int, so the "is int" test in IncrementVersion matches it: a new key
		/// starts at 0, and later increments give 1, 2 and so on.
		/// </summary>
		public static readonly Object INITIAL_VERSION = 0;
		
		public CacheVersionTable()
		{
			m_versionTable	= new InternalCache();
			m_deletedVersions	= new InternalCache();
		}
	    
			public virtual Object GetVersion( Object key )
			{
				lock( this )
				{
					Object version	= m_versionTable.GetElement( key );
	
					// The deleted table is consulted only when the live table has no entry, so a
					// SetVersion on a deleted key hides its old version from this method.
					if( null == version )
					{
						version	= m_deletedVersions.GetElement( key );
					}
          return version;
				}
			}
			
			public virtual void SetVersion( Object key, Object versionInfo )
			{
				lock( this )
				{
					m_versionTable.PutElement( key, versionInfo );
				}
			}
			
			public virtual void DeleteVersion( Object key )
			{
				lock( this )
				{
					Object version	= m_versionTable.GetElement( key );
					
					if( null != version )
					{
						m_versionTable.RemoveElement( key );
						m_deletedVersions.PutElement( key, version );
					}
				}
			}
			
			public virtual void IncrementVersion( Object key )
			{
				lock( this )
				{
					Object cacheVersion	= m_versionTable.GetElement( key );
					
					if( null != cacheVersion )
					{
						if( cacheVersion is int )
						{
							int version	= XPConvert.ToInteger( cacheVersion );
							version++;
							m_versionTable.PutElement( key, version );
						}
					}
					else
					{
						m_versionTable.PutElement( key, INITIAL_VERSION );
					}	
				}
			}

			public virtual void ClearDeletedVersions()
			{
				lock( this )
				{
					m_deletedVersions.Clear();
				}
			}
			
			public virtual void Clear()
			{
				lock( this )
				{
					m_versionTable.Clear();
					m_deletedVersions.Clear();
				}
			}
	}
}
