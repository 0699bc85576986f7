using System;
using System.IO;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.factory;

namespace Dalrilia.Tests
{
	/// <summary>Writes an OpenConfig folder into a new temp folder for a test.</summary>
	public static class ConfigFolder
	{
		public const string TYPES = "http://www.dalrilia.com/config/component/types/";

		public static string Doc(string body)
		{
			return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
				"<OpenConfig xmlns=\"http://www.dalrilia.com/xmlschemas/config/1.0\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n" +
				body + "</OpenConfig>\n";
		}

		public static string Component(string name, string type, string settings, params string[] clients)
		{
			string c = "";
			foreach (string client in clients) c += "<client name=\"" + client + "\"/>";
			return "<component name=\"" + name + "\" type=\"" + TYPES + type + "\">\n" + settings +
				"<clients>" + c + "</clients></component>\n";
		}

		public static string Setting(string name, string xsdType, string value)
		{
			return "<setting name=\"" + name + "\"><value xsi:type=\"xsd:" + xsdType + "\">" + value + "</value></setting>\n";
		}

		/// <summary>The openlog component the log factory reads (server name, local only).</summary>
		public static string Logging(string serverName, string context)
		{
			return Component(context + "-logging", "openlog",
				Setting("logging:server-name", "string", serverName) + Setting("logging:local-only", "boolean", "true"), context);
		}

		/// <summary>Files as (relative path, content) pairs; returns the folder.</summary>
		public static string Write(params string[] pathsAndContents)
		{
			string root = Path.Combine(Path.GetTempPath(), "okconfig-" + Guid.NewGuid().ToString("N"));
			for (int i = 0; i < pathsAndContents.Length; i += 2)
			{
				string file = Path.Combine(root, pathsAndContents[i]);
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				File.WriteAllText(file, pathsAndContents[i + 1]);
			}
			return root;
		}

		/// <summary>A context in memory holding one generated component of the type, as a factory finds
		/// it; settings, if given, fills in the component's settings.</summary>
		public static IOKContext InMemory(string contextName, string type, Action<IOKComponent> settings = null)
		{
			IOKContext ctx = OKConfigFactory.createEmptyInstance(contextName);
			IOKComponent comp = ctx.getConfig().createComponent(Guid.NewGuid().ToString(), "[generated]");
			comp.setType(TYPES + type);
			comp.addSubscriber(ctx);
			if (settings != null) settings(comp);
			return ctx;
		}

		/// <summary>Messages of an exception and of all it wraps.</summary>
		public static string Messages(Exception e)
		{
			string s = "";
			for (; e != null; e = e.InnerException) s += e.Message + "\n";
			return s;
		}
	}
}
