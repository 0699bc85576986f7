/*
 * Reports the status of one node by reading its values from the peer by key, as text, long, int,
 * flag or list. Each getter reads its key only when it is called, so no value is kept in this
 * object.
 */
using System;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>The status of the node the connection reaches, as the server reports it.</summary>
	public partial class PRFStatusResponse
	{
		/// <summary>
		/// No proxies are held, so there is nothing to release.
		/// </summary>
		override public void Free()
		{
		}

		/// <summary>
		/// Private, and read as text under its own key.
		/// </summary>
		private String internalGetCurrentDirectory() { return _peer.S("currentdir"); }

		public virtual String GetInstallDirectory() { return _peer.S("installdir"); }
		public virtual String GetIndexDirectory() { return _peer.S("indexdir"); }
		public virtual String GetProcessID() { return _peer.S("pid"); }
		/// <summary>
		/// Total, live and dead counts are read from three separate keys, and no relation between
		/// them is computed here.
		/// </summary>
		public virtual long GetNumTotalDocuments() { return _peer.L("total"); }
		public virtual long GetNumLiveDocuments() { return _peer.L("live"); }
		public virtual long GetNumDeadDocuments() { return _peer.L("dead"); }
		public virtual bool GetReadOnlyFlag() { return _peer.B("readonly"); }
		public virtual long GetNumStaticArchives() { return _peer.L("staticarchives"); }
		public virtual long GetNumDynamicArchives() { return _peer.L("dynamicarchives"); }
		public virtual long GetNumStaticDynamicMerges() { return _peer.L("sdmerges"); }
		public virtual long GetNumStagingStaticMerges() { return _peer.L("stagingmerges"); }
		public virtual long GetNumStaticStaticMerges() { return _peer.L("ssmerges"); }
		public virtual long GetNumStaticCleanMerges() { return _peer.L("cleanmerges"); }
		/// <summary>
		/// Each cache is reported as three separate values: size, hits and misses.
		/// </summary>
		public virtual long GetTokenCacheSize() { return _peer.L("tokencachesize"); }
		public virtual long GetTokenCacheHits() { return _peer.L("tokencachehits"); }
		public virtual long GetTokenCacheMisses() { return _peer.L("tokencachemisses"); }
		public virtual long GetIndexCacheSize() { return _peer.L("indexcachesize"); }
		public virtual long GetIndexCacheHits() { return _peer.L("indexcachehits"); }
		public virtual long GetIndexCacheMisses() { return _peer.L("indexcachemisses"); }
		public virtual long GetDocsetCacheSize() { return _peer.L("docsetcachesize"); }
		public virtual long GetDocsetCacheHits() { return _peer.L("docsetcachehits"); }
		public virtual long GetDocsetCacheMisses() { return _peer.L("docsetcachemisses"); }
		public virtual long GetDocsetSize() { return _peer.L("docsetsize"); }
		public virtual long GetTotalPhysicalMem() { return _peer.L("totalmem"); }
		public virtual long GetAvailablePhysicalMem() { return _peer.L("availmem"); }
		public virtual String GetVersion() { return _peer.S("version"); }
		public virtual long GetConnections() { return _peer.L("connections"); }
		/// <summary>
		/// Uptime is returned as the server's text and is not parsed.
		/// </summary>
		public virtual String GetUptime() { return _peer.S("uptime"); }
		/// <summary>
		/// The error count is an int read from its own key. Messages and timestamps are separate
		/// lists read from their own keys.
		/// </summary>
		public virtual int GetTotalErrors() { return _peer.I("errors"); }
		public virtual String[] GetErrorMessages() { return _peer.List("error"); }
		public virtual String[] GetErrorTimestamps() { return _peer.List("errortime"); }
		public virtual String GetNodeName() { return _peer.S("node"); }
		public virtual int GetPartitionID() { return _peer.I("partition"); }
		public virtual String GetNodeState() { return _peer.S("state"); }
	}
}
