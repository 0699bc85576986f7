/*
 * Exercises properties, pick lists and stored rules through an administrator session, with every
 * created object named with a fresh random tag so runs don't collide. NewProperty creates, types,
 * maps, stores and unlocks a property, and Values picks one property's values out of a query
 * result; the tests write values on folders and users and read them back through these helpers.
 * StoreRules builds four linked expressions. One test reads them back, and another feeds them with
 * two condition types defined here into the rule engine, then deletes them and reloads the engine.
 */
using System;
using System.Collections.Generic;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server;
using com.dalrilia.server.condition;
using com.dalrilia.server.treeiterator;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>Properties, pick lists and rules from the server start.</summary>
	[Collection("PT_HOME")]
	public class PropertyTests
	{
		/// <summary>
		/// Folder passed to every Create and Clone call here for new properties and expressions.
		/// </summary>
		private const int Unclassified = PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS;
		/// <summary>
		/// Column read by Values with ItemAsObject to get each row's value; used as given.
		/// </summary>
		private const int ValueColumn = 67108864;

		private static string Tag()
		{
			// The "N" format gives 32 hex digits without dashes, and the first 12 are kept as a
			// short per-run suffix for names and table names.
			return Guid.NewGuid().ToString("N").Substring(0, 12);
		}

		/// <summary>
		/// Characteristics come as flat (id, value) pairs; for example (PT_PROPCHAR_MULTIVALUED, 1)
		/// makes one SetCharacteristics call, and an odd count would index past the end at
		/// characteristics[i + 1].
		/// </summary>
		private static int NewProperty(IPTObjectManager properties, int type, string name, params int[] characteristics)
		{
			IPTProperty property = (IPTProperty)properties.Create(Unclassified);
			property.Initialize(type);
			((IPTLocalizable)property).SetName(name);
			for (int i = 0; i < characteristics.Length; i += 2)
				property.SetCharacteristics(characteristics[i], characteristics[i + 1]);
			// Admin folders carry it.
			property.SetMappings(new[] { PT_CLASSIDS.PT_ADMIN_FOLDER_ID });
			((IPTStorable)property).Store();
			((IPTServerContext)property).UnlockObject();
			// The id is read after Store and UnlockObject, and callers use it to reopen, clone,
			// delete or set values.
			return ((IPTServerContext)property).GetObjectID();
		}

		/// <summary>
		/// Scans every row and keeps the value of each row whose object id column equals
		/// propertyID, so a multi-valued property yields several entries and an absent one yields
		/// an empty list.
		/// </summary>
		private static List<object> Values(IPTQueryResult data, int propertyID)
		{
			List<object> values = new List<object>();
			for (int i = 0; i < data.RowCount(); i++)
				if (propertyID == data.ItemAsInt(i, PT_PROPIDS.PT_PROPID_OBJECTID))
					values.Add(data.ItemAsObject(i, ValueColumn));
			return values;
		}

		[Fact]
		public void PropertiesAndTheirValues()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTObjectManager properties = admin.GetObjectManagers(PT_CLASSIDS.PT_PROPERTY_ID);
			string tag = Tag();

			// Create with characteristics, reopen, edit.
			int text = NewProperty(properties, PT_PROPERTY_TYPES.PT_PROPTYPE_STRING, "Colours " + tag, PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_MULTIVALUED, 1);
			// Opened with true before the edit, which is then stored and unlocked; the reads below
			// open with false.
			IPTProperty opened = (IPTProperty)properties.Open(text, true);
			Assert.Equal(PT_PROPERTY_TYPES.PT_PROPTYPE_STRING, opened.GetType());
			Assert.Equal(1, opened.GetCharacteristicsAsInt(PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_MULTIVALUED));
			((IPTLocalizable)opened).SetName("Colors " + tag);
			opened.SetCharacteristics(PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_SEARCHABLE, 1);
			((IPTStorable)opened).Store();
			((IPTServerContext)opened).UnlockObject();
			IPTProperty edited = (IPTProperty)properties.Open(text, false);
			Assert.Equal("Colors " + tag, ((IPTLocalizable)edited).GetName());
			Assert.Equal(1, edited.GetCharacteristicsAsInt(PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_SEARCHABLE));
			// A type is set once.
			Assert.ThrowsAny<Exception>(() => edited.Initialize(PT_PROPERTY_TYPES.PT_PROPTYPE_LONG));

			int number = NewProperty(properties, PT_PROPERTY_TYPES.PT_PROPTYPE_LONG, "Count " + tag);
			int date = NewProperty(properties, PT_PROPERTY_TYPES.PT_PROPTYPE_DATE, "Due " + tag);
			// The reference property is restricted by PT_PROPCHAR_REFCLASS to the user class.
			int reference = NewProperty(properties, PT_PROPERTY_TYPES.PT_PROPTYPE_REF, "Contact " + tag, PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_REFCLASS, PT_CLASSIDS.PT_USER_ID);

			// Values on an object: a multi-valued string, a long, a date and a reference.
			int user = Users.Create(admin, "Property user " + tag, "pw");
			IPTAdminCatalog catalog = admin.GetAdminCatalog();
			IPTAdminFolder folder = catalog.CreateAdminFolder(PT_INTRINSICS.PT_ADMIN_FOLDER_ROOTFOLDER, 0);
			folder.SetName("Property folder " + tag);
			folder.Store();
			folder.UnlockObject();
			IPTObjectProperties values = folder.GetObjectProperties();
			XPDateTime due = new XPDateTime(2026, 3, 4, 5, 6, 7);
			// Ids and values are parallel arrays: text appears twice, so "red" and "blue" both go
			// to the multi-valued string, 42 to number and due to date.
			values.SetPropertyData(new object[][] { new object[] { text, text, number, date }, new object[] { "red", "blue", 42, due } });
			// Reference values go through the separate ref-data call, pairing reference with the
			// new user's id.
			values.SetPropertyRefData(new object[][] { new object[] { reference }, new object[] { user } });
			// Reopens the folder from the catalog so the checks read stored values rather than the
			// instance just written.
			IPTObjectProperties reread = catalog.OpenAdminFolder(folder.GetObjectID(), false).GetObjectProperties();
			IPTQueryResult data = reread.GetPropertyData(-1);
			List<object> colours = Values(data, text);
			// Sorted because the order of a multi-valued property's values is not asserted.
			colours.Sort();
			Assert.Equal(new object[] { "blue", "red" }, colours.ToArray());
			// Convert.ToInt32 accepts whichever boxed numeric type the row holds for the long
			// value.
			Assert.Equal(42, Convert.ToInt32(Values(data, number)[0]));
			// Dates are compared through their string form.
			Assert.Equal(due.ToString(), Values(data, date)[0].ToString());
			Assert.Equal(user, Convert.ToInt32(Values(reread.GetPropertyRefData(-1), reference)[0]));
			// One value replaced, the others kept.
			reread.SetPropertyData(new object[][] { new object[] { number }, new object[] { 43 } });
			Assert.Equal(43, Convert.ToInt32(Values(reread.GetSinglePropertyData(number, -1), number)[0]));
			Assert.Equal(2, Values(reread.GetPropertyData(-1), text).Count);

			// Clone, then delete: the clone keeps type and characteristics, the deleted property's values go.
			int clone = properties.Clone(text, Unclassified);
			IPTProperty cloned = (IPTProperty)properties.Open(clone, false);
			Assert.Equal(PT_PROPERTY_TYPES.PT_PROPTYPE_STRING, cloned.GetType());
			Assert.Equal(1, cloned.GetCharacteristicsAsInt(PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_MULTIVALUED));
			// After Delete, opening must fail and the folder must hold no values for that id.
			properties.Delete(text);
			Assert.ThrowsAny<Exception>(() => properties.Open(text, false));
			Assert.Empty(Values(catalog.OpenAdminFolder(folder.GetObjectID(), false).GetObjectProperties().GetPropertyData(-1), text));
		}

		/// <summary>
		/// Creates a root-level admin folder, stores and unlocks it, and returns its property
		/// accessor for setting values.
		/// </summary>
		private static IPTObjectProperties NewFolderProperties(IPTSession admin, string name)
		{
			IPTAdminFolder folder = admin.GetAdminCatalog().CreateAdminFolder(PT_INTRINSICS.PT_ADMIN_FOLDER_ROOTFOLDER, 0);
			folder.SetName(name);
			folder.Store();
			folder.UnlockObject();
			return folder.GetObjectProperties();
		}

		[Fact]
		public void PasswordValuesAreMaskedWhicheverColumnsAreAsked()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			string tag = Tag();
			// An encrypted-type property, whose stored value must never come back readable.
			int password = NewProperty(admin.GetObjectManagers(PT_CLASSIDS.PT_PROPERTY_ID), PT_PROPERTY_TYPES.PT_PROPTYPE_ENCRYPTED, "Pin " + tag);
			IPTObjectProperties values = NewFolderProperties(admin, "Password folder " + tag);
			values.SetPropertyData(new object[][] { new object[] { password }, new object[] { "secret" } });
			// Both reads, with -1 and with PT_PROPID_ISLOCALIZED, must return the mask and not
			// "secret".
			Assert.Equal(new object[] { "********" }, Values(values.GetPropertyData(-1), password).ToArray());
			Assert.Equal(new object[] { "********" }, Values(values.GetPropertyData(PT_PROPIDS.PT_PROPID_ISLOCALIZED), password).ToArray());
		}

		[Fact]
		public void RemovingAMappingKeepsTheValuesOfThePairsStillMapped()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTObjectManager properties = admin.GetObjectManagers(PT_CLASSIDS.PT_PROPERTY_ID);
			string tag = Tag();
			int kept = NewProperty(properties, PT_PROPERTY_TYPES.PT_PROPTYPE_STRING, "Kept " + tag);
			int moved = NewProperty(properties, PT_PROPERTY_TYPES.PT_PROPTYPE_STRING, "Moved " + tag);
			foreach (int id in new[] { kept, moved })
			{
				IPTProperty property = (IPTProperty)properties.Open(id, true);
				// Each property is reopened for editing and mapped to both admin folders and users
				// before any values are written.
				property.SetMappings(new[] { PT_CLASSIDS.PT_ADMIN_FOLDER_ID, PT_CLASSIDS.PT_USER_ID });
				((IPTStorable)property).Store();
				((IPTServerContext)property).UnlockObject();
			}
			IPTObjectProperties folder = NewFolderProperties(admin, "Mapping folder " + tag);
			folder.SetPropertyData(new object[][] { new object[] { kept, moved }, new object[] { "folder kept", "folder moved" } });
			int userID = Users.Create(admin, "Mapping user " + tag, "pw");
			IPTObjectProperties user = ((IPTObject)admin.GetObjectManagers(PT_CLASSIDS.PT_USER_ID).Open(userID, false)).GetObjectProperties();
			user.SetPropertyData(new object[][] { new object[] { kept, moved }, new object[] { "user kept", "user moved" } });

			// The users lose one property from the class side, which leaves its user value behind unmapped.
			IPTObjectPropertyMap map = (IPTObjectPropertyMap)admin.OpenGlobalObject(4, false);
			IPTQueryResult userMappings = map.QueryClassPropertyMappings(PT_CLASSIDS.PT_USER_ID, 0);
			List<int> userProperties = new List<int>();
			// Records the user class's current property ids so the finally block can put them
			// back.
			for (int i = 0; i < userMappings.RowCount(); i++)
				userProperties.Add(userMappings.ItemAsInt(i, PT_PROPIDS.PT_PROPID_OBJECTID));
			try
			{
				// Drops kept from the user class's mappings only; the admin folder side is
				// untouched.
				map.SetClassPropertyMappings(PT_CLASSIDS.PT_USER_ID, userProperties.FindAll(id => id != kept).ToArray());
				// The other property leaves the admin folders: only its folder value goes.
				IPTProperty leaving = (IPTProperty)properties.Open(moved, true);
				// moved is now mapped to users only, leaving the admin folders.
				leaving.SetMappings(new[] { PT_CLASSIDS.PT_USER_ID });
				((IPTStorable)leaving).Store();
				((IPTServerContext)leaving).UnlockObject();
				// moved's user value must remain, since users still carry it.
				Assert.Equal(new object[] { "user moved" }, Values(user.GetPropertyData(-1), moved).ToArray());
				// kept's folder value must remain, since admin folders still carry it.
				Assert.Equal(new object[] { "folder kept" }, Values(folder.GetPropertyData(-1), kept).ToArray());
			}
			finally
			{
				// Restores the recorded mappings even if an assertion failed, so later tests see
				// the user class as before.
				map.SetClassPropertyMappings(PT_CLASSIDS.PT_USER_ID, userProperties.ToArray());
			}
		}

		[Fact]
		public void PickListAndPickTree()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTObjectManager properties = admin.GetObjectManagers(PT_CLASSIDS.PT_PROPERTY_ID);
			string tag = Tag();

			// A managed pick list: add three, remove one; the items come back in their sort order.
			int listed = NewProperty(properties, PT_PROPERTY_TYPES.PT_PROPTYPE_STRING, "Size " + tag, PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_PICKTYPE, PT_PICKTABLE_TYPES.PT_PICKTABLE_TYPE_MANAGED_PICKLIST);
			IPTPickListEditor list = ((IPTProperty)properties.Open(listed, false)).GetPickList();
			// Three parallel arrays per call. The third gives sort positions 3, 1 and 2, so after
			// the second call, which per the test removes "medium", the list reads small (1),
			// large (3).
			list.SetItems(new object[][] { new object[] { 0, 0, 0 }, new object[] { "large", "small", "medium" }, new object[] { 3, 1, 2 } });
			list.SetItems(new object[][] { new object[] { 1 }, new object[] { "medium" }, new object[] { null } });
			// Reopens the property and reads the root's children; the result's third array holds
			// the item labels asserted.
			object[][] items = ((IPTTreeIterator)((IPTProperty)properties.Open(listed, false)).GetPickList()).Children(0, -1);
			Assert.Equal(new object[] { "small", "large" }, items[2]);

			// A pick tree over the caller's own table: country, then city.
			string table = "CITIES_" + tag;
			// The table name carries the tag, and row values are passed as parameters to the
			// insert.
			Db.Exec("CREATE TABLE " + table + " (COUNTRY VARCHAR(40), CITY VARCHAR(40), POS INTEGER)");
			foreach (object[] row in new[] { new object[] { "France", "Paris", 2 }, new object[] { "France", "Lyon", 1 }, new object[] { "Italy", "Rome", 3 } })
				Db.Exec("INSERT INTO " + table + " VALUES (?, ?, ?)", row);
			// Built by hand rather than with NewProperty, which only takes int characteristic
			// values and has no room for the refused-name check.
			IPTProperty tree = (IPTProperty)properties.Create(Unclassified);
			tree.Initialize(PT_PROPERTY_TYPES.PT_PROPTYPE_STRING);
			((IPTLocalizable)tree).SetName("City " + tag);
			tree.SetCharacteristics(PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_PICKTYPE, PT_PICKTABLE_TYPES.PT_PICKTABLE_TYPE_PICKTREE);
			// Table names of the portal's own prefix are refused.
			Assert.ThrowsAny<Exception>(() => tree.SetCharacteristics(PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_PICKTABLE, "PTUSERS"));
			tree.SetCharacteristics(PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_PICKTABLE, table);
			// The first array names the levels, COUNTRY then CITY. The second lists COUNTRY then
			// POS, and the expected French order Lyon, Paris matches POS 1 and 2.
			tree.SetCharacteristics(PT_PROPERTY_CHARACTERISTICS.PT_PROPCHAR_PICKTABLECOLS, new object[][] { new object[] { "COUNTRY", "CITY" }, new object[] { "COUNTRY", "POS" } });
			((IPTStorable)tree).Store();
			((IPTServerContext)tree).UnlockObject();

			IPTTreeIterator iterator = (IPTTreeIterator)((IPTProperty)properties.Open(((IPTServerContext)tree).GetObjectID(), false)).GetPickList();
			object[][] countries = iterator.Children(0, -1);
			Assert.Equal(new object[] { "France", "Italy" }, countries[2]);
			// Moves into the first country returned, France, whose children are its cities.
			iterator.MoveTo((string)countries[0][0]);
			object[][] cities = iterator.Children(0, -1);
			Assert.Equal(new object[] { "Lyon", "Paris" }, cities[2]);
			// A city's key joins its path with ';', as in "France;Lyon".
			Assert.Equal("France;Lyon", cities[0][0]);
			// Stepping up from a city level must land back at the root.
			iterator.MoveToParent();
			Assert.True(iterator.GetAtRoot());
			// A managed list's editing calls are refused on a tree.
			Assert.ThrowsAny<Exception>(() => ((IPTPickListEditor)iterator).RemoveAll());
		}

		// Two condition types as the portal that calls this library hands them in (IConditionServerType in src/server/condition).
		// The built-in IP address type (ConditionTypeConstants in src/server/condition): the client's IP address ("IP" in the environment)
		// matches the stored one part by part, "*" any part.
		private sealed class IPAddressType : IConditionServerType
		{
			public int GetTypeID() { return IPType; }

			public bool Compare(XPHashtable environment, IValue value, XPStringBuilder debug)
			{
				// A missing "IP" becomes an empty string, which splits into one empty part and so
				// fails any stored part other than "*".
				string[] address = ((string)environment.GetElement("IP") ?? "").Split('.');
				object[] wanted = (object[])value.GetValue();
				for (int i = 0; i < wanted.Length; i++)
					if ("*" != (string)wanted[i] && (address.Length <= i || address[i] != (string)wanted[i]))
						return false;
				return true;
			}
		}

		// A type of the portal's own, numbered from CONDITIONTYPE_ID_BASE up: the user's language ("LANG") equals the stored text.
		private sealed class LanguageType : IConditionServerType
		{
			public int GetTypeID() { return LanguageTypeID; }

			public bool Compare(XPHashtable environment, IValue value, XPStringBuilder debug)
			{
				// String equality is ordinal; a missing "LANG" is null and never equals a stored
				// non-null text.
				return (string)value.GetValue() == (string)environment.GetElement("LANG");
			}
		}

		/// <summary>
		/// IPType is the built-in address type implemented by IPAddressType; LanguageTypeID is the
		/// first id given to a type of the caller's own.
		/// </summary>
		private const int IPType = ConditionTypeConstants.CONDITIONTYPE_ID_IPADDRESS, LanguageTypeID = ConditionTypeConstants.CONDITIONTYPE_ID_BASE;
		private const int And = OperatorEnum.AND, Experience = ActionTypeEnum.SUBPORTAL;
		private const int IPAddressValue = ValueTypeEnum.IPADDRESS, TextValue = ValueTypeEnum.STRING;

		/// <summary>
		/// The callback sets the expression's fields before the single Store, then the expression
		/// is unlocked and its id returned.
		/// </summary>
		private static int NewExpression(IPTObjectManager expressions, string name, Action<IPTExpression> set)
		{
			IPTExpression expression = (IPTExpression)expressions.Create(Unclassified);
			expression.SetName(name);
			set(expression);
			expression.Store();
			expression.UnlockObject();
			return expression.GetObjectID();
		}

		/// <summary>
		/// Stored rules: "German intranet" (IP 10.0.*.* and language de) chooses 701, "Intranet" (IP
		/// 10.0.*.*) chooses 702, tried in that order.
		/// </summary>
		private static int[] StoreRules(IPTObjectManager expressions, string tag)
		{
			// Pure conditions carry a type and value but no action; they matter only as parts of
			// the rule built next.
			int intranet = NewExpression(expressions, "In the intranet " + tag, e => { e.SetConditionTypeID(IPType); e.SetConditionValue(IPAddressValue, "10.0.*.*"); });
			int german = NewExpression(expressions, "Speaks German " + tag, e => { e.SetConditionTypeID(LanguageTypeID); e.SetConditionValue(TextValue, "de"); });
			// The AND rule carries action 701 at topic position 1, ahead of the Intranet rule's
			// position 2.
			int both = NewExpression(expressions, "German intranet " + tag, e => { e.SetOperatorID(And); e.SetActionType(Experience); e.SetActionValue(701); e.SetTopicPos(1); });
			// The stored rule is reopened for editing to attach the two conditions as its parts.
			IPTExpression rule = (IPTExpression)expressions.Open(both, true);
			rule.AddSubExpressions(new[] { intranet, german });
			rule.UnlockObject();
			int ip = NewExpression(expressions, "Intranet " + tag, e => { e.SetConditionTypeID(IPType); e.SetConditionValue(IPAddressValue, "10.0.*.*"); e.SetActionType(Experience); e.SetActionValue(702); e.SetTopicPos(2); });
			// Returned order matters: callers use index 2 for the AND rule and index 3 for the
			// Intranet rule.
			return new[] { intranet, german, both, ip };
		}

		[Fact]
		public void ExpressionsStoreQueryAndOpen()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTObjectManager expressions = admin.GetExpressions();
			string tag = Tag();
			int[] ids = StoreRules(expressions, tag);

			// Query by name.
			object[][] filter = { new object[] { PT_PROPIDS.PT_PROPID_NAME }, new object[] { PT_FILTEROPS.PT_FILTEROP_CONTAINS }, new object[] { tag } };
			// Asks for object id and name columns combined with a bitwise OR, sorted by object id,
			// filtered to names containing the tag, so exactly the four expressions match.
			IPTQueryResult found = expressions.Query(PT_PROPIDS.PT_PROPID_OBJECTID | PT_PROPIDS.PT_PROPID_NAME, -1, PT_PROPIDS.PT_PROPID_OBJECTID, 0, -1, filter);
			Assert.Equal(4, found.RowCount());

			// Open with their conditions: an IP address comes back in its four parts, text as text.
			IPTExpression intranet = (IPTExpression)expressions.Open(ids[0], false);
			Assert.True(intranet.IsCondition());
			Assert.Equal(IPAddressValue, intranet.GetConditionValue().GetType());
			// The stored "10.0.*.*" is returned split into four strings, which is the form
			// IPAddressType.Compare reads.
			Assert.Equal(new object[] { "10", "0", "*", "*" }, (object[])intranet.GetConditionValue().GetValue());
			Assert.Equal("de", ((IPTExpression)expressions.Open(ids[1], false)).GetConditionValue().GetValue());
			IPTExpression both = (IPTExpression)expressions.Open(ids[2], false);
			Assert.False(both.IsCondition());
			Assert.Equal(And, both.GetOperatorID());
			int[] parts = both.QuerySubExpressionIDs();
			Array.Sort(parts);
			Assert.Equal(new[] { ids[0], ids[1] }, parts);
			Assert.Equal(702, ((IPTExpression)expressions.Open(ids[3], false)).GetActionValue());
			// A new expression is neither condition nor operator yet.
			Assert.ThrowsAny<Exception>(() => ((IPTExpression)expressions.Create(Unclassified)).IsCondition());

			// Deleting the rule deletes its parts.
			expressions.Delete(ids[2]);
			// Deleting the AND rule also removed intranet and german, so only the Intranet rule
			// still matches the filter.
			Assert.ThrowsAny<Exception>(() => expressions.Open(ids[0], false));
			Assert.Equal(1, expressions.Query(PT_PROPIDS.PT_PROPID_OBJECTID, -1, PT_PROPIDS.PT_PROPID_OBJECTID, 0, -1, filter).RowCount());
			// Removes the last remaining expression of this test.
			expressions.Delete(ids[3]);
		}

		[Fact]
		public void RuleEngineChoosesByTheLoadedConditionTypes()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			int[] rules = StoreRules(admin.GetExpressions(), Tag());
			IExpressionEngine engine = PortalObjectsFactory.GetExpressionEngineInstance();
			XPHashtable german = new XPHashtable();
			german.PutElement("IP", "10.0.3.4");
			german.PutElement("LANG", "de");
			// No condition types yet: nothing is chosen.
			Assert.Equal(-1, engine.Execute(Experience, german, null));

			XPHashtable types = new XPHashtable();
			types.PutElement(IPType, new IPAddressType());
			types.PutElement(LanguageTypeID, new LanguageType());
			// Types are loaded first and the expressions then reread, so the engine sees this
			// test's new rules.
			engine.LoadConditionTypes(types);
			engine.LoadExpressions();
			Assert.Equal(701, engine.Execute(Experience, german, null));
			XPHashtable english = new XPHashtable();
			english.PutElement("IP", "10.0.3.4");
			english.PutElement("LANG", "en");
			XPStringBuilder trace = new XPStringBuilder();
			// LANG "en" fails the language part, so the position-2 Intranet rule applies; the
			// trace builder collects the engine's debug text.
			Assert.Equal(702, engine.Execute(Experience, english, trace));
			Assert.Contains("Resulting action value: 702", trace.ToString());
			XPHashtable outside = new XPHashtable();
			outside.PutElement("IP", "192.168.0.1");
			Assert.Equal(-1, engine.Execute(Experience, outside, null));

			// The rules go again (with their parts), so no other test's clients meet them.
			admin.GetExpressions().Delete(rules[2]);
			admin.GetExpressions().Delete(rules[3]);
			engine.LoadExpressions();
		}
	}
}
