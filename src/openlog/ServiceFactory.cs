using System;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.log.impl;

namespace com.dalrilia.openlog
{
	/// <summary>
    /// Factory that creates log services.
	/// </summary>
	public abstract class ServiceFactory
	{
		/// <summary>
		/// Does the actual work of creating the service.
		/// </summary>
		/// <param name="name">service/application name to use to determine which local file names to use for log configuration</param>
		/// <param name="restrictToLocalMachine">Indicates if the service should restrict logging from outside the current machine</param>
        /// <returns>an instance of a log service</returns>
		public static IOKLogService createLogService(String name, bool restrictToLocalMachine )
		{
			// The name chooses which local configuration files the service reads.
			OKLogService tmpService = new OKLogService();
			tmpService.init( name, restrictToLocalMachine );

			return tmpService;
		}

		/// <summary>
		/// Does the actual work of creating the service.
		/// </summary>
		/// <param name="restrictToLocalMachine">Indicates if the service should restrict logging from outside the current machine</param>
        /// <returns>an instance of a log service</returns>
		public static IOKLogService createDefaultNamedLogService(bool restrictToLocalMachine )
		{
			OKLogService tmpService = new OKLogService();
			// A null name makes init fall back to its own default naming.
			tmpService.init( null, restrictToLocalMachine );

			return tmpService;
		}

		/// <summary>
		/// Does the actual work of creating a disabled service.
		/// </summary>
        /// <returns>an instance of a log service</returns>
		public static IOKLogService createDisabledLogService()
		{
			OKLogService tmpService = new OKLogService();
			// The resulting service accepts calls but produces no log output, which makes it
			// suitable where logging must stay off.
			tmpService.initAsDoNothing();

			return tmpService;
		}

	}
}
