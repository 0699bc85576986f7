/*
 * Writes a page's type ID into a migration element and reads it back, storing an object reference
 * alongside negative type IDs.
 */
using System;
using com.dalrilia.server.impl.migration;

namespace com.dalrilia.server.impl.community
{
	public class PageUtils
	{
		public const String PAGE_TYPE = "PAGETYPE";
		public const String PAGE_TYPE_UUID = "PAGETYPE_UUID";
		private const int PAGE_TYPES_CLASS_ID = 47;

		public static void ExportPageType(IPTMigrationElement spME, int _nPageType)
		{
			MigrationHelpers.PXINT_SAVE(spME, PageUtils.PAGE_TYPE, _nPageType);

			//Save UUID of Page Builder pages
			if (_nPageType < 0)
			{
				// A negative type is stored together with a reference to the type object with the
				// negated ID; for example, -12 is saved with a reference to class 47, object 12.
				int nPageType = _nPageType * -1;
				MigrationReference pobjUUIDReference = new MigrationReference(1, PAGE_TYPES_CLASS_ID, nPageType);
				MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, PageUtils.PAGE_TYPE_UUID, pobjUUIDReference);
			}
		}

		public static int ImportPageType(IPTMigrationElement spME)
		{
			int _nPageType = MigrationHelpers.PXINT_LOAD(spME, PAGE_TYPE, 0);
			// Import reverses the sign, so a reference to object 12 yields -12. A missing value
			// loads as 0 and skips the reference.
			if (_nPageType < 0)
			{
				MigrationReference pobjUUIDReference = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, PAGE_TYPE_UUID);
				int nPageTypeID = pobjUUIDReference.GetObjectID();
				_nPageType = nPageTypeID * -1;
			}
			return _nPageType;
		}
	}
}
