/*
 * Builds one master profiler from the folder filters of a taxonomist's destination folders and
 * hands each thread its own clone of it. Initialize has to run before BuildProfile, and the master
 * profiler field has to be set before GetProfilerForThread, BuildProfile or Clear, because each of
 * them dereferences it. BuildProfile does its work once and then does nothing until Clear resets
 * the flag. DetermineIndexingType calls BuildProfile only when the card's setting is nonzero. Both
 * locks are static, so all engine instances share them.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.directory
{
	public class PTTaxonomistProfilingEngine
	{
		/// <summary>
		/// Set to true only at the end of BuildProfile, and reset by Clear.
		/// </summary>
		bool m_bProfileAlreadyBuilt = false;
		XPHashtable m_mapProfilerPool = new XPHashtable();
		/// <summary>
		/// Filled by the folder filter cache during BuildProfile and emptied by Clear.
		/// </summary>
		public XPHashtable m_mapFilterIDToQueryIDMap = null;

		public IPTIndexer m_spMasterProfiler = null;

		private PTTaxonomist m_pTaxonomist = null;
		private bool m_bDeterminedIndexingType = false;

		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTTaxonomistProfilingEngine));
		private static object m_csProfilingEngineFilterCacheSync = new Object();
		private static object m_csProfilingEngineIndexingLock = new Object();

		public PTTaxonomistProfilingEngine()
		{
			m_bDeterminedIndexingType = false;
			m_bProfileAlreadyBuilt = false;
			m_mapFilterIDToQueryIDMap = new XPHashtable();
		}

		public virtual void Initialize(PTTaxonomist pTaxonomist)
		{
			m_pTaxonomist = pTaxonomist;
		}

		public virtual IPTIndexer GetProfilerForThread()
		{
			string thread_name = XPThread.GetCurrentThread().GetName();
			IPTIndexer spCurIndexer = null;
			// Keyed by thread name, so two threads sharing a name would share one profiler. The
			// pool is read and written here under the same lock that BuildProfile holds.
			lock (m_csProfilingEngineFilterCacheSync)
			{
				if (!m_mapProfilerPool.ContainsKey(thread_name))
				{
					//Happens only once per thread

					IPTIndexer spNewIndexer = m_spMasterProfiler.Clone();
					logger.Info("CPTTaxonomistProfilingEngine::GetProfilerForThread Adding cloned profiler to pool for thread with name " + thread_name);
					spCurIndexer = spNewIndexer;
					m_mapProfilerPool.PutElement(thread_name, spCurIndexer);
				}
				else
				{
					//We have already initialized a profiler

					spCurIndexer = (IPTIndexer)m_mapProfilerPool.GetElement(thread_name);
				}
			}
			return spCurIndexer;
		}

		public virtual void BuildProfile()
		{
			lock (m_csProfilingEngineFilterCacheSync)
			{
				if (m_bProfileAlreadyBuilt)
				{
					return;
				}

				int nNumFolders = m_pTaxonomist.m_listDestinationFolderIDs.GetSize();
				// Empties the thread pool, the filter map and the master profile before reloading,
				// so a rebuild starts from nothing and no thread keeps a clone of the old profile.
				Clear();

				for (int i = 0; i < nNumFolders; i++)
				{
					int nFolderID = XPConvert.ToInteger(m_pTaxonomist.m_listDestinationFolderIDs.GetElement(i));

					//Load filters for ALL child tabs and folders
					m_pTaxonomist.m_FolderFilterCache.BulkLoadRecursiveFolderData(nFolderID);

					// Loads the cached filters into the shared map and the master profiler, once
					// for each folder, after that folder's recursive data has been loaded.
					m_pTaxonomist.m_FolderFilterCache.BulkLoadFiltersFromCache(m_mapFilterIDToQueryIDMap, m_spMasterProfiler);

				}
				// Set only after every folder has loaded; if a load throws, the flag stays false
				// and a later call rebuilds from the start.
				m_bProfileAlreadyBuilt = true;
			}
		}

		public virtual void Clear()
		{
			m_mapProfilerPool.Clear();
			m_mapFilterIDToQueryIDMap.Clear();
			m_bProfileAlreadyBuilt = false;
			m_spMasterProfiler.ClearProfile();
		}

		protected virtual void DetermineIndexingType(IPTCard spCard)
		{
			// BuildProfile takes the filter cache lock while this lock is held. For example, a
			// setting of 0 only logs, and any other value builds the profile.
			lock (m_csProfilingEngineIndexingLock)
			{
				if (!m_bDeterminedIndexingType)
				{
					int nIndexingType = spCard.GetCardSettingsAsInt(1);
					if (0 == nIndexingType)
					{
						logger.Info("CPTTaxonomistProfilingEngine::DetermineIndexingType, using the main search collection.");
					}
					else
					{
						logger.Info("CPTTaxonomistProfilingEngine::DetermineIndexingType, doing profile based sorting.");
						BuildProfile();
					}
					// Set even when no profile was built, so each engine reads the card setting
					// only once.
					m_bDeterminedIndexingType = true;
				}
				else
				{
					logger.Info("CPTTaxonomistProfilingEngine::DetermineIndexingType, another thread beat us to it!  Indexing type has already been determined.");
				}
			}

		}
	}
}
