/*
 * Builds counter systems through the factory, either from an in-memory context whose generated
 * opencounters component carries the location and service name, or standalone from plain
 * arguments. Integer counters are registered under a category instance and read back through that
 * instance. An adaptor that records its notifications checks what the system reports on each
 * registration and which registrations it refuses.
 */
using System;
using System.Collections.Generic;
using com.dalrilia.openkernel.counters;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.factory;
using com.dalrilia.openkernel.impl.counters;
using com.dalrilia.openkernel.impl.counters.adaptor;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>Counters (src/openkernel/impl/counters) as the server gets them: OKCounterFactory over a config context.</summary>
	public class CounterTests
	{
		/// <summary>
		/// Returns a new category on each call; only counters named in its list can be registered,
		/// as the refused "unknown" counter below shows.
		/// </summary>
		private static OKCounterCategory Category()
		{
			return new OKCounterCategory("Requests", "Request counters", new CounterInfo[] {
				new CounterInfo("hits", "Requests served", OKCounterConstants.INTEGER_COUNTER),
				new CounterInfo("misses", "Requests refused", OKCounterConstants.INTEGER_COUNTER) });
		}

		private static IOKCounterSystem FromContext(string location, string service)
		{
			// The factory reads the location and service name from the settings filled in on the
			// generated component.
			return OKCounterFactory.getInstance(ConfigFolder.InMemory("counter-test", "opencounters", comp =>
			{
				comp.createSetting("opencounters:location").setValue(location);
				comp.createSetting("opencounters:service-name").setValue(service);
			}));
		}

		[Fact]
		public void RegisteredCountersAreReadBackThroughTheirCategory()
		{
			IOKCounterSystem counters = FromContext("Node1", "Portal");
			Assert.Equal("Node1", counters.getLocation());
			Assert.Equal("Portal", counters.getServiceName());

			OKCounterCategoryInstance main = new OKCounterCategoryInstance(Category(), "main", "Main instance");
			OKIntegerCounter hits = new OKIntegerCounter(main, "hits");
			counters.registerCounter(hits);
			// incr adds 1 and addToVal adds 4, so the counter reads 5.
			hits.incr();
			hits.addToVal(4);

			Assert.True(hits.getIsRegistered());
			OKIntegerCounter back = (OKIntegerCounter)Assert.Single(main.getCounters());
			Assert.Same(hits, back);
			Assert.Equal(5L, back.getValue());
			Assert.Equal("Requests", back.getCategoryName());
			Assert.Equal("Requests served", back.getDescription());
			// The object name is assembled from the location, service, instance and counter names
			// set above.
			Assert.Equal("com.example.portal:type=Location.Service.Instance.Counter,Location=Node1,Service=Portal,Instance=main,Counter=hits",
				back.getObjectName());
		}

		private class Adaptor : IOKCounterAdaptor
		{
			/// <summary>
			/// Notifications in the order they arrive; the exact-list check below relies on that
			/// order.
			/// </summary>
			public readonly List<string> Events = new List<string>();
			public string getName() { return "test"; }
			public void init(IOKCounterSystem service) { Events.Add("init"); }
			public void notificationCategoryAdded(IOKIntegerCounter counter) { Events.Add("category " + ((OKIntegerCounter)counter).getCategoryName()); }
			public void notificationCounterAdded(IOKIntegerCounter counter) { Events.Add("counter " + ((OKIntegerCounter)counter).getName()); }
			public void notificationObjectAdded(object implementation, Type mbeanInterface, string[] props) { Events.Add("object"); }
			public void shutdown() { }
			public bool isRunning() { return true; }
		}

		[Fact]
		public void AdaptorsHearOfEachRegistrationAndBadRegistrationsAreRefused()
		{
			// An empty location is accepted because a service name is given.
			CounterSystem counters = (CounterSystem)FromContext("", "Portal");
			Adaptor adaptor = new Adaptor();
			counters.registerAdapter(adaptor);
			// Registering the same adaptor twice still yields one notification per event, and the
			// expected list shows that init is not recorded here.
			counters.registerAdapter(adaptor);

			OKCounterCategoryInstance main = new OKCounterCategoryInstance(Category(), "main", "");
			counters.registerCounter(new OKIntegerCounter(main, "misses"));
			Assert.Equal(new[] { "category Requests", "counter misses" }, adaptor.Events);

			// A second counter with the same name in the same instance is refused, as is a name
			// the category does not list.
			Assert.Throws<OKCountersException>(() => counters.registerCounter(new OKIntegerCounter(main, "misses")));
			Assert.Throws<OKCountersException>(() => counters.registerCounter(new OKIntegerCounter(main, "unknown")));
			Assert.Throws<OKNotImplementedException>(() => counters.registerObject(new object(), typeof(object), new string[0]));
		}

		[Fact]
		public void StandaloneCounterSystemNeedsALocationOrServiceName()
		{
			IOKCounterSystem standalone = OKCounterFactory.getInstance("Node2", "Search", true);
			// The same location, service and flag give back the same instance.
			Assert.Same(standalone, OKCounterFactory.getInstance("Node2", "Search", true));
			Assert.True(standalone.isJMXEnabled());
			Assert.Equal("Node2", standalone.getLocation());

			// Both names empty is refused.
			Assert.ThrowsAny<OKCountersException>(() => OKCounterFactory.getInstance("", "", true));
		}
	}
}
