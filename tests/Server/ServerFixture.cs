using System;
using System.IO;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.factory;
using com.dalrilia.server;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>
	/// The portal server as a program starts it: the sample config folder (config/sample, context "portal",
	/// the database of ./netns-run) and PortalObjectsFactory.Init, once per run. The server's statics are
	/// process-wide, and some tests change the Guest account, so the server tests run alone, with the
	/// other tests of process-wide state.
	/// </summary>
	public static class Server
	{
		public static readonly string AdminPassword = "admin";
		private static readonly Lazy<IOKContext> context = new Lazy<IOKContext>(Start);

		public static IOKContext Context { get { return context.Value; } }

		public static string SampleConfig()
		{
			for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
			{
				string dir = Path.Combine(d.FullName, "config", "sample");
				if (File.Exists(Path.Combine(dir, "configuration.xml")))
					return dir;
			}
			throw new FileNotFoundException("config/sample/configuration.xml");
		}

		private static IOKContext Start()
		{
			IOKContext ctx = OKConfigFactory.createInstance(SampleConfig(), "portal");
			PortalObjectsFactory.Init(ctx);
			return ctx;
		}

		public static IPTSession Connect(string user, string password)
		{
			IOKContext ctx = Context;
			IPTSession session = PortalObjectsFactory.CreateSession();
			session.Connect(user, password, null);
			return session;
		}
	}
}
