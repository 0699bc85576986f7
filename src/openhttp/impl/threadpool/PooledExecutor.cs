/*
 * Runs each submitted IXPRunnable on the .NET system thread pool instead of on threads of its own.
 * execute queues the command with DoWork as the callback, and DoWork casts the state back to
 * IXPRunnable and calls run. The first instance constructed reads two minimum thread counts from
 * the parent service's configuration, defaulting to 4 each, and applies them with
 * ThreadPool.SetMinThreads. The static flag stops later instances from applying them again.
 */
using System;
using System.Threading;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.impl.openhttp.interfaces;
using com.dalrilia.openkernel.impl.openhttp.core;
using com.dalrilia.openkernel.config;


namespace com.dalrilia.openhttp.impl.threadpool
{
	public class PooledExecutor : PTOpenHttpBaseObject, Executor
	{
		public PooledExecutor(PTOpenHttpService service) : base(service)
		{
			if (!_loadConfig)
			{
				_loadConfig = true;
				loadConfig();
			}
		}

		public void shutdownNow() {}

		public void execute(IXPRunnable command)
		{
			bool result = ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(DoWork), command);
			// QueueUserWorkItem reports failure by returning false, so that case is turned into an
			// XPException for the caller.
			if (!result)
			{
				throw new XPException("Cannot queue an user item to system thread pool.");
			}
		} 

		public void setMinimumPoolSize(int size) {}
		public void setMaximumPoolSize(int size) {}

		public static void DoWork(System.Object state)
		{
			try
			{
				IXPRunnable myParam = (IXPRunnable)state;
				myParam.run();
			}
			catch(Exception)
			{
				// ignore all exceptions
			}
		}

		private void loadConfig()
		{
			IOKComponent cmpConfig	= this.GetParentService().GetConfig();

			int minWorker  = cmpConfig.getSettingValue("openhttp:DOTNETMinimumWorkerThreadCount",4); 
			int minThreadIO= cmpConfig.getSettingValue("openhttp:DOTNETMinimumIOThreadCount",  4);
			ThreadPool.SetMinThreads(minWorker,minThreadIO);
		}

		private static bool _loadConfig;
	}

}
