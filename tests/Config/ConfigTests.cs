/*
 * Tests that write an OpenConfig folder, load it through the config factory, read typed settings,
 * change and save it, and load it again to see what came back and into which file. The other tests
 * cover load failures: a truncated file that is skipped, renames that are refused and leave state
 * as it was, and bad data in one file that stops the whole load. Each test writes its own temp
 * folder through the ConfigFolder helpers, so no files are shared between tests.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.factory;
using com.dalrilia.openkernel.impl.config.providers;
using com.dalrilia.openkernel.log;
using Xunit;
using static Dalrilia.Tests.ConfigFolder;

namespace Dalrilia.Tests
{
	/// <summary>
	/// xUnit runs the classes of one named collection one after another, never in parallel with
	/// each other.
	/// </summary>
	[Collection("kernel statics")]
	public class ConfigTests
	{
		/// <summary>
		/// getComponentByType matches the whole type URI, so the TYPES prefix must be part of the
		/// search key.
		/// </summary>
		const string SEARCH = TYPES + "search";

		/// <summary>
		/// One search component with a setting of each of four xsd types (string, integer, boolean,
		/// float), whose client is the portal context; a second copy of it serves as the duplicate
		/// in BadDataAbortsTheWholeLoad.
		/// </summary>
		static string SearchFile()
		{
			return Doc(Component("search1", "search",
				Setting("search:languages-directory", "string", "/opt/lang") +
				Setting("search:searchable-timeout", "integer", "30") +
				Setting("search:enabled", "boolean", "true") +
				Setting("search:ratio", "float", "0.5"), "portal"));
		}

		[Fact]
		public void LoadReadChangeSaveAndLoadAgain()
		{
			// The search component sits in a subfolder, which shows that files below the root are
			// read too and that a loaded component is saved back to its own file.
			string root = Write(
				"configuration.xml", Doc("<context name=\"portal\"/>\n" + Logging("ConfigTestApp", "portal")),
				"sub/search.xml", SearchFile());

			// As the server and ConfigVerify start it.
			IOKContext ctx = OKConfigFactory.createInstance(root, "portal");
			// The component is found through the portal context because the component lists portal
			// as its client.
			IOKComponent search = ctx.getComponentByType(SEARCH);
			Assert.Equal("/opt/lang", search.getSetting("search:languages-directory").getStringValue());
			// The default's type picks the typed overload: 0 reads an integer, false a boolean.
			Assert.Equal(30, search.getSettingValue("search:searchable-timeout", 0));
			Assert.True(search.getSettingValue("search:enabled", false));
			Assert.Equal(0.5f, search.getSetting("search:ratio").getFloatValue());
			// A setting that does not exist yields the given default instead of throwing.
			Assert.Equal(7, search.getSettingValue("search:missing", 7));
			// Reading a boolean setting as an int is refused rather than converted.
			Assert.Throws<OKConfigIllegalAccessException>(() => search.getSetting("search:enabled").getIntValue());
			// An unknown type throws instead of returning null.
			Assert.Throws<OKConfigItemNotFoundException>(() => ctx.getComponentByType(TYPES + "opendb"));

			search.getSetting("search:searchable-timeout").setValue(45);
			search.deleteSetting("search:ratio");
			search.createSetting("search:document-to-text-command").setValue("totext");
			XPDateTime indexed = new XPDateTime(2024, 5, 6, 7, 8, 0);
			search.createSetting("search:last-indexed").setValue(indexed);
			IOKConfig config = ctx.getConfig();
			// The name search1 is taken, so the new component gets the name "search1 (2)", as
			// checked after the reload.
			IOKComponent temp = config.createComponentWithRename("search1");
			temp.setType(TYPES + "opentempfile");
			temp.createSetting("tempfile:temp-file-path").setValue("/tmp/files");
			// Subscribing makes portal the component's client; without it the reloaded context
			// would not find the component by type.
			ctx.subscribe(temp);
			// This component has "/added" as its location and ends up in added.xml at the root.
			config.createComponent("added", "/added").setType(TYPES + "x");
			config.save(root);

			// A fresh config instance reads the saved files from disk, so every check below tests
			// what was written rather than what is still in memory.
			IOKContext again = OKConfigFactory.createConfigInstance(root).getContext("portal");
			IOKComponent search2 = again.getComponentByType(SEARCH);
			Assert.Equal(45, search2.getSettingValue("search:searchable-timeout", 0));
			Assert.False(search2.settingExists("search:ratio"));
			Assert.Equal("totext", search2.getSettingValue("search:document-to-text-command", ""));
			Assert.Equal(indexed.ToString(), search2.getSettingValue("search:last-indexed", (XPDateTime)null).ToString());
			// The saved date reads the same where the culture writes the day first.
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// The date is 6 May; read in a culture that puts the day first, a culture-dependent
			// parse would turn it into 5 June.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
			try { Assert.Equal(indexed, OKConfigFactory.createConfigInstance(root).getComponent("search1").getSettingValue("search:last-indexed", (XPDateTime)null)); }
			finally { Thread.CurrentThread.CurrentCulture = culture; }
			IOKComponent temp2 = again.getComponentByType(TYPES + "opentempfile");
			Assert.Equal("search1 (2)", temp2.getName());
			Assert.Equal("/tmp/files", temp2.getSetting("tempfile:temp-file-path").getStringValue());
			// Loaded elements go back to their own file, new ones to configuration.xml.
			Assert.Contains("search1 (2)", File.ReadAllText(Path.Combine(root, "configuration.xml")));
			// The renamed component was new, so it goes into configuration.xml and not into the
			// file where search1 was loaded from.
			Assert.DoesNotContain("search1 (2)", File.ReadAllText(Path.Combine(root, "sub", "search.xml")));
			Assert.Contains("added", File.ReadAllText(Path.Combine(root, "added.xml")));

			// One provider used again on another folder carries nothing over from the first.
			string other = Write("configuration.xml", Doc("<context name=\"shop\"/>\n"));
			// The same provider object loads two folders in a row; the shop context must not take
			// on any subscription from the portal folder.
			Provider provider = new Provider();
			provider.load(OKConfigFactory.createEmptyInstance("x").getConfig(), root);
			IOKConfig shop = OKConfigFactory.createEmptyInstance("y").getConfig();
			provider.load(shop, other);
			Assert.Empty(shop.getContext("shop").getSubscriptions());
			// Saving shop to its own folder must not write added.xml, which belongs only to the
			// first config.
			provider.save(config, root);
			provider.save(shop, other);
			Assert.False(File.Exists(Path.Combine(other, "added.xml")));
		}

		/// <summary>
		/// A file provider that gets its logger from a disabled log service, so it can load and
		/// save without any logging component in the config.
		/// </summary>
		class Provider : ConfigXMLFileProvider
		{
			public Provider() : base(null) { }

			protected override IOKLogger getLogger()
			{
				IOKLogService log = OKLogFactory.getDisabledInstance();
				return log.GetLogger(log.GetComponent("test"), GetType());
			}
		}

		[Fact]
		public void UnparsableFileIsSkipped()
		{
			// broken.xml ends in the middle of a tag, so it cannot be parsed as XML.
			string root = Write(
				"configuration.xml", Doc("<context name=\"portal\"/>\n"),
				"search.xml", SearchFile(),
				"broken.xml", "<OpenConfig><component name=\"lost\" type=");
			// The load still succeeds; only the unparsable file is left out.
			IOKConfig config = OKConfigFactory.createConfigInstance(root);
			Assert.Equal("/opt/lang", config.getContext("portal").getComponentByType(SEARCH)
				.getSetting("search:languages-directory").getStringValue());
			Assert.False(config.componentExists("lost"));
		}

		[Fact]
		public void RefusedRenameLeavesComponentAndContextAsTheyWere()
		{
			// Two contexts; shop has two clients, the logging component shop-logging and mailer,
			// while admin has none.
			string root = Write("configuration.xml", Doc("<context name=\"shop\"/><context name=\"admin\"/>\n" +
				Logging("ConfigTestApp", "shop") + Component("mailer", "mail", Setting("mail:host", "string", "smtp1"), "shop")));
			IOKConfig config = OKConfigFactory.createConfigInstance(root);
			IOKComponent mailer = config.getComponent("mailer");
			// shop-logging is already taken and an empty name is invalid, so both renames throw.
			Assert.Throws<OKConfigInvalidNameException>(() => mailer.setName("shop-logging"));
			Assert.Throws<OKConfigInvalidNameException>(() => mailer.setName(""));
			// After both refusals the component keeps its old name.
			Assert.Equal("mailer", mailer.getName());
			mailer.setName("mailer2");
			// Settings move with the component to its new name, and the old name no longer exists.
			Assert.Equal("smtp1", config.getComponent("mailer2").getSettingValue("mail:host", ""));
			Assert.Equal("ConfigTestApp", config.getComponent("shop-logging").getSettingValue("logging:server-name", ""));
			Assert.False(config.componentExists("mailer"));

			IOKContext shop = config.getContext("shop");
			// Renaming to an existing context name is refused, and the context keeps its name and
			// its two subscriptions.
			Assert.Throws<OKConfigInvalidNameException>(() => shop.setName("admin"));
			Assert.Equal("shop", shop.getName());
			Assert.Equal(2, shop.getSubscriptions().Length);
			shop.setName("shop2");
			// The subscriptions follow the rename to shop2, and none of them moves to admin.
			Assert.Equal(2, config.getContext("shop2").getSubscriptions().Length);
			Assert.Empty(config.getContext("admin").getSubscriptions());
		}

		/// <summary>
		/// Each case puts one bad file in b/ next to a valid search file in a/; any of these errors
		/// makes the whole load throw.
		/// </summary>
		[Theory]
		[InlineData("duplicate", "A Component with this name already exists: search1")]
		[InlineData("two values", "Multiple <value> tags defined in setting: a")]
		[InlineData("no clients", "Component must have exactly one <clients> tag: other")]
		[InlineData("unknown client", "The Context could not be opened: nowhere")]
		public void BadDataAbortsTheWholeLoad(string kind, string message)
		{
			string other;
			switch (kind)
			{
				// search1 is defined both in a/search.xml and in b/other.xml.
				case "duplicate": other = SearchFile(); break;
				case "two values": other = Doc(Component("other", "x", "<setting name=\"a\"><value xsi:type=\"xsd:string\">1</value><value xsi:type=\"xsd:string\">2</value></setting>")); break;
				// Written as raw XML because the Component helper always adds a clients tag.
				case "no clients": other = Doc("<component name=\"other\" type=\"" + TYPES + "x\"></component>"); break;
				// The component names a client context, nowhere, that no file declares.
				default: other = Doc(Component("other", "x", "", "nowhere")); break;
			}
			string root = Write("configuration.xml", Doc("<context name=\"portal\"/>\n"),
				"a/search.xml", SearchFile(), "b/other.xml", other);
			// The exception type differs from case to case, so only the message text is checked.
			Exception e = Assert.ThrowsAny<Exception>(() => OKConfigFactory.createConfigInstance(root));
			// Messages collects the messages of the whole InnerException chain, since the expected
			// text can sit in a wrapped exception.
			Assert.Contains(message, Messages(e));
		}
	}
}
