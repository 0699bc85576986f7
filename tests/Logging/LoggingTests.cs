/*
 * Runs the log service end to end within one process. Each test writes a configuration, creates
 * the context and log service, and registers the shared Collector as the receiver, so messages the
 * sender logs can be looked up by their text. The first test also checks that a level changed on
 * the receiver side reaches the sender's logger. Delivery is asynchronous, so assertions poll with
 * WaitFor.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.factory;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.openlog.receiver;
using Xunit;
using static Dalrilia.Tests.ConfigFolder;

namespace Dalrilia.Tests
{
	/// <summary>
	/// Shares a collection with other tests that touch kernel statics, so xUnit does not run them
	/// in parallel with these.
	/// </summary>
	[Collection("kernel statics")]
	public class LoggingTests
	{
		/// <summary>The receiver side's sink (the log viewer's part).</summary>
		class Collector : OpenLogReceiverInterface
		{
			readonly List<OpenLogMessage> m_got = new List<OpenLogMessage>();
			public void OnMessageReceived(OpenLogMessage message) { lock (m_got) m_got.Add(message); }
			public OpenLogMessage Find(string text)
			{
				lock (m_got) return m_got.Find(m => m.GetMessage() == text);
			}
		}

		/// <summary>
		/// Static and shared by every test, so Find can see messages from earlier tests; each test
		/// logs its own distinct texts to keep lookups apart.
		/// </summary>
		static readonly Collector collector = new Collector();

		/// <summary>
		/// Polls up to 100 times, 100 ms apart (about 10 s), then returns one last evaluation, so a
		/// condition that turns true during the final sleep still passes.
		/// </summary>
		static bool WaitFor(Func<bool> condition)
		{
			for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(100);
			return condition();
		}

		static IOKContext StartServer(string serverName)
		{
			string root = Write("configuration.xml", Doc("<context name=\"portal\"/>\n" + Logging(serverName, "portal")));
			// As InternalSession.Init starts its log service.
			IOKContext ctx = OKConfigFactory.createInstance(root, "portal");
			OKLogFactory.getInstance(ctx);
			OpenLogService.initialize(ctx);
			OpenLogClientService.SetReceiverInterface(collector);
			return ctx;
		}

		[Fact]
		public void SenderLogsToReceiverWhichSetsItsLevels()
		{
			// Clears any service instance a previous test left behind, so the Assert.Same below
			// compares against the instance built here.
			OpenLogService.forTestingOnlyRemoveServiceInstance();
			IOKContext ctx = StartServer("LogTestApp");
			IOKLogService service = OKLogFactory.getInstance(ctx);
			Assert.Same(service, OpenLogService.GetInternalInstance());
			Assert.Equal("LogTestApp", service.GetName());
			OpenLogServer server = OpenLogClientService.AddServer("LogTestApp");

			OpenLogger logger = OpenLogService.GetLogger("Test.Component", typeof(LoggingTests));
			// Debug is switched off on the sender first, so a later true can only come from the
			// receiver's change.
			service.GetComponent("Test.Component").Enable(OKLogLevels.DEBUG, false);
			Assert.False(logger.IsDebugEnabled());
			// The receiver switches the sender's level on over the bus.
			server.GetServerComponent("Test.Component").EnableDebug(true);
			Assert.True(WaitFor(() => logger.IsDebugEnabled()));

			logger.Debug("hello {0}", "receiver");
			Assert.True(WaitFor(() => collector.Find("hello receiver") != null));
			OpenLogMessage m = collector.Find("hello receiver");
			Assert.Equal("LogTestApp", m.GetServer());
			Assert.Equal("Test.Component", m.GetComponent());
			Assert.Equal(typeof(LoggingTests).FullName, m.GetLocation());
			Assert.Equal(OKLogLevels.DEBUG.GetName(), m.GetLevel());
		}

		[Fact]
		public void ReceiverDropsLevelsItHasNotEnabled()
		{
			IOKContext ctx = StartServer("LogFilterApp");
			IOKLogService service = OKLogFactory.getInstance(ctx);
			OpenLogClientService.AddServer("LogFilterApp");
			IOKLogger logger = service.GetLogger(service.GetComponent("Filter.Component"), typeof(LoggingTests));

			// A new component logs every level on the sender; the receiver's defaults keep Info
			// off and Warn on.
			Assert.True(logger.IsInfoEnabled());
			logger.Info("info dropped");
			logger.Warn("warn kept");
			Assert.True(WaitFor(() => collector.Find("warn kept") != null));
			// Asserted only after the later Warn has arrived, which gives the Info time to appear
			// had it not been dropped.
			Assert.Null(collector.Find("info dropped"));
		}

		[Fact]
		public void ComponentWithoutServerNameGivesDisabledService()
		{
			string root = Write("configuration.xml", Doc("<context name=\"portal\"/>\n" +
				Component("portal-logging", "openlog", Setting("logging:local-only", "boolean", "true"), "portal")));
			IOKLogService service = OKLogFactory.getInstance(OKConfigFactory.createConfigInstance(root).getContext("portal"));
			Assert.StartsWith("Disabled-", service.GetName());
		}
	}
}
