/*
 * Reads crawler tuning settings once, in the constructor, from the crawler component of the
 * current configuration context, and exposes them through read-only getters. Each numeric value is
 * fetched by a key built from the shared "crawlers:" prefix, with the matching constant passed as
 * the second argument. Any result that is not above zero is replaced with that constant, so every
 * numeric getter returns a positive number. No setter exists, so later configuration changes are
 * seen only by a newly built instance.
 */
using System;
using com.dalrilia.openkernel.config;
using com.dalrilia.server.crawlers;
using com.dalrilia.server.impl.core;
namespace com.dalrilia.server.impl.directory
{
	/// <summary> Store the crawler config in memory</summary>
	public class PTCrawlerConfig : IPTCrawlerConfig
	{
		/// <summary>
		/// Identifier passed to getComponentByType in the constructor; the component it selects
		/// supplies every setting read below.
		/// </summary>
		internal static readonly System.String CRAWLER_COMPONENT_TYPE = "http://www.dalrilia.com/config/component/types/crawlers";
		/// <summary>
		/// Prefix for every setting key; for example MIN_PULL_THREADS becomes
		/// "crawlers:minimum-pulling-threads".
		/// </summary>
		internal static readonly System.String CRALWER_NAMESPACE = "crawlers:";
		internal static readonly System.String MIN_PULL_THREADS = CRALWER_NAMESPACE + "minimum-pulling-threads";
		internal static readonly System.String MAX_PULL_THREADS = CRALWER_NAMESPACE + "maximum-pulling-threads";
		internal static readonly System.String MIN_PROCESS_THREADS = CRALWER_NAMESPACE + "minimum-processing-threads";
		internal static readonly System.String MAX_PROCESS_THREADS = CRALWER_NAMESPACE + "maximum-processing-threads";
		internal static readonly System.String DEFAULT_PULL_THREADS = CRALWER_NAMESPACE + "default-pulling-threads";
		internal static readonly System.String DEFAULT_PROCESS_THREADS = CRALWER_NAMESPACE + "default-processing-threads";
		internal static readonly System.String MAX_EMPTY_BATCH_TIMEOUT = CRALWER_NAMESPACE + "empty-batch-timeout";
		internal static readonly System.String MAX_BATCH_SIZE = CRALWER_NAMESPACE + "batch-size";
		internal static readonly System.String PROCESS_QUEUE_CAPACITY = CRALWER_NAMESPACE + "process-queue-size";
		/// <summary>
		/// Fallbacks paired with the keys above, passed to getSettingValue and written back
		/// whenever a read value is zero or negative.
		/// </summary>
		internal const int DEFAULT_MAX_PULL_THREADS = 1;
		internal const int DEFAULT_MIN_PULL_THREADS = 1;
		/// <summary>
		/// The minimum pulling-thread read uses this constant rather than DEFAULT_MIN_PULL_THREADS;
		/// both are 1, so the outcome is the same.
		/// </summary>
		internal const int PULL_THREADS = 1;
		internal const int DEFAULT_MAX_PROCESS_THREADS = 6;
		internal const int DEFAULT_MIN_PROCESS_THREADS = 1;
		internal const int PROCESS_THREADS = 6;
		internal const int DEFAULT_MAX_EMPTY_BATCH_TIMEOUT = 1200000;
		internal const int DEFAULT_MAX_BATCH_SIZE = 100;
		internal const int DEFAULT_PROCESS_QUEUE_CAPACITY = 2000;
		
		/// <summary>
		/// Suffixes appended to FETCH_POOL_PREFIX or PROCESS_POOL_PREFIX, so each one names a
		/// setting in both pools.
		/// </summary>
		public const System.String MAX_POOL_SIZE = "max";
		public const System.String MIN_POOL_SIZE = "preallocate";
		public const System.String MAX_QUEUED_TASKS = "queue-size";
		public const System.String KEEP_ALIVE_TIME = "keepalive";
		
		/// <summary>
		/// Combined with a suffix, this gives keys such as "crawlers:fetch-thread-pool-queue-size"
		/// or "crawlers:process-thread-pool-keepalive".
		/// </summary>
		internal static readonly System.String FETCH_POOL_PREFIX = CRALWER_NAMESPACE + "fetch-thread-pool-";
		internal static readonly System.String PROCESS_POOL_PREFIX = CRALWER_NAMESPACE + "process-thread-pool-";
		
		/// <summary>
		/// Fallbacks shared by the fetch pool and the process pool; the two pools get identical
		/// values unless configured apart.
		/// </summary>
		public const int DEFAULT_MAX_POOL_SIZE = 6;
		public const int DEFAULT_MIN_POOL_SIZE = 1;
		public const int DEFAULT_MAX_QUEUED_TASKS = 1;
		public const int DEFAULT_KEEP_ALIVE_TIME = 20000;
		
		public static readonly System.String DELETE_TEMP_FILES = CRALWER_NAMESPACE + "delete_temp_files";
		/// <summary>
		/// Not const or readonly, so assigning it changes the fallback used by every config built
		/// afterwards.
		/// </summary>
		public static bool DEFAULT_DELETE_TEMP_FILES = true;
		
		/// <summary>
		/// These fields are written only in the constructor; the getters return them unchanged.
		/// </summary>
		private int maxPullingThreads = 0;
		private int minPullingThreads = 0;
		private int defaultPullingThreads = 0;
		private int maxProcessingThreads = 0;
		/// <summary>
		/// Has no initializer, so it starts at the C# default of 0 until the constructor overwrites
		/// it.
		/// </summary>
		private int minProcessingThreads;
		private int defaultProcessingThreads = 0;
		private long maxEmptyBatchTimeout = 0;
		private int maxBatchSize = 0;
		private int processQueueCapacity = 0;

        private int maxFetchPoolSize = 0;
        private int minFetchPoolSize = 0;
	    private int maxFetchQueuedTasks = 0;
	    private long keepAliveTimeFetch = 0;
	    
        private int maxProcessPoolSize = 0;
        private int minProcessPoolSize = 0;
        private int maxProcessQueuedTasks = 0;
        private long keepAliveTimeProcess = 0;
        /// <summary>
        /// The only setting with no range check, since every bool value is accepted.
        /// </summary>
        private bool deleteTempFiles;

		public PTCrawlerConfig()
		{
			// The context is fetched at construction time, so each instance captures the
			// configuration as it stands at that moment.
			IOKContext context = InternalSession.GetConfigContext();
			IOKComponent comp = context.getComponentByType(CRAWLER_COMPONENT_TYPE);
			
			// get the settings
			this.minPullingThreads = comp.getSettingValue(MIN_PULL_THREADS, PULL_THREADS);
			
			// if negative, reset to 1
			if (!(this.minPullingThreads > 0))
				this.minPullingThreads = PULL_THREADS;

            // get the settings
            this.maxPullingThreads = comp.getSettingValue(MAX_PULL_THREADS, DEFAULT_MAX_PULL_THREADS);

            // if negative, reset to 1
            if (!(this.maxPullingThreads > 0))
                this.maxPullingThreads = DEFAULT_MAX_PULL_THREADS;

            // get the settings
            this.defaultPullingThreads = comp.getSettingValue(DEFAULT_PULL_THREADS, DEFAULT_MIN_PULL_THREADS);

            // if negative, reset to 1
            if (!(this.defaultPullingThreads > 0))
                this.defaultPullingThreads = DEFAULT_MIN_PULL_THREADS;

            // Each value is checked against zero on its own, not against the others, so a
            // configured minimum of 8 with a maximum of 6 is kept as is.
            this.minProcessingThreads = comp.getSettingValue(MIN_PROCESS_THREADS, DEFAULT_MIN_PROCESS_THREADS);

            // The test !(x > 0) resets zero as well as negative values; a configured 0 becomes 1.
            if (!(this.minProcessingThreads > 0))
                this.minProcessingThreads = DEFAULT_MIN_PROCESS_THREADS;

			// A configured value of 10 passes the check and is kept; -3 or 0 becomes 6.
			this.maxProcessingThreads = comp.getSettingValue(MAX_PROCESS_THREADS, DEFAULT_MAX_PROCESS_THREADS);
			
			// if negative, reset to 6
			if (!(this.maxProcessingThreads > 0))
				this.maxProcessingThreads = DEFAULT_MAX_PROCESS_THREADS;
			
            // get the settings
            this.defaultProcessingThreads = comp.getSettingValue(DEFAULT_PROCESS_THREADS, DEFAULT_MAX_PROCESS_THREADS);

            // if negative, reset to 6
            if (!(this.defaultProcessingThreads > 0))
                this.defaultProcessingThreads = DEFAULT_MAX_PROCESS_THREADS;
			
			// The int default constant is passed here, and the returned value is stored in a long
			// field.
			this.maxEmptyBatchTimeout = comp.getSettingValue(MAX_EMPTY_BATCH_TIMEOUT, DEFAULT_MAX_EMPTY_BATCH_TIMEOUT);
			
			// if negative, reset to 1200000 (i.e. 20 minutes)
			if (!(this.maxEmptyBatchTimeout > 0))
				this.maxEmptyBatchTimeout = DEFAULT_MAX_EMPTY_BATCH_TIMEOUT;
			
			// A value of 250 is kept; 0 becomes 100.
			this.maxBatchSize = comp.getSettingValue(MAX_BATCH_SIZE, DEFAULT_MAX_BATCH_SIZE);
			
			// if negative, reset to 100
			if (!(this.maxBatchSize > 0))
				this.maxBatchSize = DEFAULT_MAX_BATCH_SIZE;
			
			// The same positivity rule applies; for example, -1 becomes 2000.
			this.processQueueCapacity = comp.getSettingValue(PROCESS_QUEUE_CAPACITY, DEFAULT_PROCESS_QUEUE_CAPACITY);
			
			// if negative, reset to 2000
			if (!(this.processQueueCapacity > 0))
				this.processQueueCapacity = DEFAULT_PROCESS_QUEUE_CAPACITY;

		    // get fetch thread pool configurations
		    this.minFetchPoolSize = comp.getSettingValue(FETCH_POOL_PREFIX + MIN_POOL_SIZE, DEFAULT_MIN_POOL_SIZE);

            // if negative, reset to DEFAULT_MIN_POOL_SIZE
            if (!(this.minFetchPoolSize > 0))
                this.minFetchPoolSize = DEFAULT_MIN_POOL_SIZE;

            // The key resolves to "crawlers:fetch-thread-pool-max".
            this.maxFetchPoolSize = comp.getSettingValue(FETCH_POOL_PREFIX + MAX_POOL_SIZE, DEFAULT_MAX_POOL_SIZE);

            // if negative, reset to DEFAULT_MAX_POOL_SIZE
            if (!(this.maxFetchPoolSize > 0))
                this.maxFetchPoolSize = DEFAULT_MAX_POOL_SIZE;

		    // The fallback here is 1, so an unset or non-positive value gives a fetch queue size
		    // of 1.
		    this.maxFetchQueuedTasks = comp.getSettingValue(FETCH_POOL_PREFIX + MAX_QUEUED_TASKS, DEFAULT_MAX_QUEUED_TASKS);

            // if negative reset to DEFAULT_MAX_QUEUED_TASKS
            if (!(this.maxFetchQueuedTasks > 0))
                this.maxFetchQueuedTasks = DEFAULT_MAX_QUEUED_TASKS;

            // The key resolves to "crawlers:fetch-thread-pool-keepalive"; the int result is
            // widened into the long field.
            this.keepAliveTimeFetch = comp.getSettingValue(FETCH_POOL_PREFIX + KEEP_ALIVE_TIME, DEFAULT_KEEP_ALIVE_TIME);

            // Zero or negative resets to 20000, the same constant the process pool uses.
            if (!(this.keepAliveTimeFetch > 0))
                this.keepAliveTimeFetch = DEFAULT_KEEP_ALIVE_TIME;

            // From here the four fetch-pool reads are repeated with PROCESS_POOL_PREFIX, using the
            // same suffixes and defaults.
            this.minProcessPoolSize = comp.getSettingValue(PROCESS_POOL_PREFIX + MIN_POOL_SIZE, DEFAULT_MIN_POOL_SIZE);

            // if negative, reset to DEFAULT_MIN_POOL_SIZE
            if (!(this.minProcessPoolSize > 0))
                this.minProcessPoolSize = DEFAULT_MIN_POOL_SIZE;

            // The key resolves to "crawlers:process-thread-pool-max".
            this.maxProcessPoolSize = comp.getSettingValue(PROCESS_POOL_PREFIX + MAX_POOL_SIZE, DEFAULT_MAX_POOL_SIZE);

            // if negative, reset to DEFAULT_MAX_POOL_SIZE
            if (!(this.maxProcessPoolSize > 0))
                this.maxProcessPoolSize = DEFAULT_MAX_POOL_SIZE;

            // The key resolves to "crawlers:process-thread-pool-queue-size".
            this.maxProcessQueuedTasks = comp.getSettingValue(PROCESS_POOL_PREFIX + MAX_QUEUED_TASKS, DEFAULT_MAX_QUEUED_TASKS);

            // if negative reset to DEFAULT_MAX_QUEUED_TASKS
            if (!(this.maxProcessQueuedTasks > 0))
                this.maxProcessQueuedTasks = DEFAULT_MAX_QUEUED_TASKS;

            // The key resolves to "crawlers:process-thread-pool-keepalive".
            this.keepAliveTimeProcess = comp.getSettingValue(PROCESS_POOL_PREFIX + KEEP_ALIVE_TIME, DEFAULT_KEEP_ALIVE_TIME);
            
            // Zero or negative resets to 20000.
            if (!(this.keepAliveTimeProcess > 0))
                this.keepAliveTimeProcess = DEFAULT_KEEP_ALIVE_TIME;

		    // The bool default is read here at construction, so a change to
		    // DEFAULT_DELETE_TEMP_FILES affects only instances built later.
		    this.deleteTempFiles = comp.getSettingValue(DELETE_TEMP_FILES, DEFAULT_DELETE_TEMP_FILES);
		}

		/// <summary>
		/// Each getter returns the value fixed by the constructor, so repeated calls on one
		/// instance always agree.
		/// </summary>
		public virtual int getMaxProcessingThreads()
		{
			return this.maxProcessingThreads;
		}
		
		/// <summary>
		/// Always at least 1, because of the reset in the constructor.
		/// </summary>
		public virtual int getMaxPullingThreads()
		{
			return this.maxPullingThreads;
		}

        /// <summary>
        /// Not limited by getMaxProcessingThreads; the two are validated separately.
        /// </summary>
        public virtual int getMinProcessingThreads()
        {
            return this.minProcessingThreads;
        }
		    
        public virtual int getMinPullingThreads()
        {
            return this.minPullingThreads;
        }

        public virtual int getDefaultProcessingThreads()
        {
            return this.defaultProcessingThreads;
        }

        public virtual int getDefaultPullingThreads()
        {
            return this.defaultPullingThreads;
        }

		public virtual int getMaxBatchSize()
		{
			return this.maxBatchSize;
		}
		
		/// <summary>
		/// Returned as long, although its fallback is the int constant 1200000.
		/// </summary>
		public virtual long getMaxEmptyBatchTimeout()
		{
			return this.maxEmptyBatchTimeout;
		}
		
		public virtual int getProcessQueueCapacity()
		{
			return this.processQueueCapacity;
		}

        /// <summary>
        /// Always positive; falls back to 20000 when the setting is not above zero.
        /// </summary>
        public virtual long getKeepAliveTimeFetch()
        {
            return this.keepAliveTimeFetch;
        }

        public virtual long getKeepAliveTimeProcess()
        {
            return this.keepAliveTimeProcess;
        }

	    /// <summary>
	    /// Always at least 1; unset or non-positive values fall back to 6.
	    /// </summary>
	    public virtual int getMaxFetchPoolSize()
	    {
	        return this.maxFetchPoolSize;
	    }

	    public virtual int getMaxFetchQueuedTasks()
	    {
	        return this.maxFetchQueuedTasks;
	    }

	    public virtual int getMaxProcessPoolSize()
	    {
	        return this.maxProcessPoolSize;
	    }

	    public virtual int getMaxProcessQueuedTasks()
	    {
	        return this.maxProcessQueuedTasks;
	    }

	    public virtual int getMinFetchPoolSize()
	    {
	        return this.minFetchPoolSize;
	    }

	    public virtual int getMinProcessPoolSize()
	    {
	        return this.minProcessPoolSize;
	    }

	    /// <summary>
	    /// Returns the value read at construction with DEFAULT_DELETE_TEMP_FILES as the second
	    /// argument; it is never range-checked.
	    /// </summary>
	    public virtual bool shouldDeleteTempFiles()
	    {
	        return this.deleteTempFiles;
	    }
	}
}
