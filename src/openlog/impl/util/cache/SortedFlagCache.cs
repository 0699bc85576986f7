/*
 * Narrows the sorted cache to CustomLogLevel entries. New flags get IDs that continue after the
 * built-in level count, keeping custom IDs apart from those levels. defineFlag looks entries up by
 * a separate map key rather than by flag name.
 */
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog.impl.levels;
using com.dalrilia.openlog.impl.sender;

namespace com.dalrilia.openlog.impl.util.cache
{
	public class SortedFlagCache : SortedObjectCache
	{
		private IApplicationHandle m_applicationHandle;
		private int m_maxFlagID;

		public SortedFlagCache(int capacity) : base(capacity)
		{
			// Starts at the built-in level count minus one, so with eight built-in levels the
			// first custom flag gets ID 8 and the next gets 9.
			m_maxFlagID = OKLogLevels.GetLevels().Length - 1;
		}

		public virtual ObjectBooleanPair defineFlag(string mapKey, string flagName)
		{
			bool extraValsFromExisting = true;
			string parentPack = null;
			// Passes a null parent value and asks for extra values to come from an existing entry.
			return defineObject(mapKey, flagName, parentPack, extraValsFromExisting);
		}

		protected override OLObject createNewObject(string flagName)
		{
			int id = ++m_maxFlagID;

            return new CustomLogLevel(id, flagName);
		}

		public virtual CustomLogLevel removeFlag(string flagName)
		{
			return (CustomLogLevel) removeObject(flagName);
		}

		public virtual CustomLogLevel getFlag(string flagName)
		{
			return (CustomLogLevel) getObject(flagName);
		}

		public virtual CustomLogLevel[] getFlags()
		{
			return (CustomLogLevel[]) getObjects();
		}

		protected override OLObject[] newObjectArray(int numObjects)
		{
			return new CustomLogLevel[numObjects];
		}
	}
}
