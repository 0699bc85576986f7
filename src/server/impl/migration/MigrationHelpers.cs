/*
 * Static helpers that write and read named values in a migration element: strings, ints, dates,
 * doubles, property bags, one- and two-dimensional object arrays, and references to other objects.
 * Each SAVE method forwards to a write method on the element. Each LOAD method wraps the matching
 * read in a try/catch and returns a caller-supplied default or an empty result when the read
 * throws, so one missing or unreadable value does not stop the load. Object references are
 * flattened into three parallel int rows before writing and rebuilt from those rows on load, and
 * the single-reference load goes through the array load and keeps the first entry.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;


namespace com.dalrilia.server.impl.migration
{
	/// <summary>
	/// Static Migration Helpers
	/// </summary>
	public class MigrationHelpers
	{
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Migration, typeof(MigrationHelpers));
		/// <summary> Element that holds a data source's own settings in its migration element. </summary>
		public const System.String MIGRATION_ELEM_PTDATASOURCE = "PTDATASOURCE";

		/// <summary> Returns a new, empty migration element. </summary>
		public static IPTMigrationElement PTCreateEmptyMigrationElement(InternalSession spIS)
		{
			// The element gets the session first and only then an empty document, and the new
			// element is returned ready for SAVE calls.
			PTMigrationElement pPTME = new PTMigrationElement();
			pPTME.Initialize(spIS);
			pPTME.CreateEmptyDocument();
			return pPTME;
		}
		public static void PXSTRING_SAVE(IPTMigrationElement ptME, System.String strName, System.String strValue)
		{
			// A null string is written as an empty string, so it reads back as "" and not as the
			// caller's default.
			if (null == strValue)
				strValue = "";
			ptME.WriteSimpleElement(strName, strValue);
		}
		public static System.String PXSTRING_LOAD(IPTMigrationElement ptME, System.String strName, System.String strDefaultValue)
		{
			System.String rc = null;
			try
			{
				// Any exception from the read counts as a failure, not only an absent element; the
				// caller's default replaces it.
				rc = ptME.ReadSimpleElementAsString(strName);
			}
			catch (System.Exception e)
			{
				rc = strDefaultValue;
			}
			return rc;
		}
		public static void PXINT_SAVE(IPTMigrationElement ptME, System.String strName, System.Int32 iValue)
		{
			ptME.WriteSimpleElement(strName, iValue);
		}
		public static System.Int32 PXINT_LOAD(IPTMigrationElement ptME, System.String strName, System.Int32 iDefaultValue)
		{
			System.Int32 rc = 0;
			try
			{
				// As with strings, a failing read yields iDefaultValue, so a stored value equal to
				// the default cannot be told apart from a missing one.
				rc = ptME.ReadSimpleElementAsInt(strName);
			}
			catch (System.Exception e)
			{
				rc = iDefaultValue;
			}
			return rc;
		}
		public static void PXDATE_SAVE(IPTMigrationElement ptME, System.String strName, XPDateTime xpdtValue)
		{
			ptME.WriteSimpleElement(strName, xpdtValue);
		}
		public static XPDateTime PXDATE_LOAD(IPTMigrationElement ptME, System.String strName, XPDateTime xpdtDefaultValue)
		{
			XPDateTime rc = null;
			try
			{
				rc = ptME.ReadSimpleElementAsXPDateTime(strName);
			}
			catch (System.Exception e)
			{
				rc = xpdtDefaultValue;
			}
			return rc;
		}
		public static void PXDOUBLE_SAVE(IPTMigrationElement ptME, System.String strName, System.Double dValue)
		{
			ptME.WriteSimpleElement(strName, dValue);
		}
		public static System.Double PXDOUBLE_LOAD(IPTMigrationElement ptME, System.String strName, System.Double dDefaultValue)
		{
			System.Double rc = 0.0;
			try
			{
				rc = ptME.ReadSimpleElementAsDouble(strName);
			}
			catch (System.Exception e)
			{
				rc = dDefaultValue;
			}
			return rc;
		}
		public static void PXPROPERTYBAG_SAVE(IPTMigrationElement ptME, System.String strName, IXPPropertyBag pBagValue)
		{
			ptME.WriteSimpleElement(strName, pBagValue);
		}
		public static IXPPropertyBag PXPROPERTYBAG_LOAD(IPTMigrationElement ptME, System.String strName, IXPPropertyBag defaultBag)
		{
			IXPPropertyBag rc = null;
			try
			{
				rc = ptME.ReadSimpleElementAsIXPPropertyBag(strName);
			}
			catch (System.Exception e)
			{
				rc = defaultBag;
			}
			return rc;
		}
		public static void PXARRAY2D_SAVE(IPTMigrationElement ptME, System.String strName, System.String strElementName, System.String[] arstrColumnNames, System.Object[][] oValue)
		{
			ptME.WriteArray(strName, strElementName, arstrColumnNames, oValue);
		}
		public static System.Object[][] PXARRAY2D_LOAD(IPTMigrationElement ptME, System.String strName, System.String strElementName, System.String[] arstrColumnNames)
		{
			System.Object[][] rc = null;
			try
			{
				rc = ptME.ReadArrayAsObject2DArray(strName, arstrColumnNames);
			}
			catch (System.Exception e)
			{
				// The fallback builds one empty row per column name, so 3 column names give three
				// zero-length arrays and callers indexing by column find no data rather than null.
				// arstrColumnNames must not be null, because this fallback reads its Length.
				rc = new System.Object[arstrColumnNames.Length][];
				for (int i = 0; i < arstrColumnNames.Length; i++)
					rc[i] = new System.Object[0];
			}
			return rc;
		}
		public static void PXARRAY1D_SAVE(IPTMigrationElement ptME, System.String strName, System.String strElementName, System.String[] arstrColumnNames, System.Object[] oValue)
		{
			ptME.WriteArray(strName, strElementName, arstrColumnNames, oValue);
		}
		public static System.Object[] PXARRAY1D_LOAD(IPTMigrationElement ptME, System.String strName, System.String strElementName, System.String[] arstrColumnNames)
		{
			System.Object[] rc = null;
			try
			{
				rc = ptME.ReadArrayAsObject1DArray(strName, arstrColumnNames);
			}
			catch (System.Exception e)
			{
				// A failed read gives a zero-length array, never null.
				rc = new System.Object[0];
			}
			return rc;
		}
		public static void PXOBJECTREFERENCE_SAVE(IPTMigrationElement ptME, System.String strName, MigrationReference mRef)
		{
			// Row 0 holds dependency types, row 1 class IDs and row 2 object IDs, one column per
			// reference; a reference (2, 10, 55) is written as {{2},{10},{55}}.
			System.Int32[][] intArray = new System.Int32[3][];
			
			for (int i = 0; i < 3; i++)
			{
				intArray[i] = new System.Int32[1];
			}
			
			intArray[0][0] = mRef.GetDependencyType();
			intArray[1][0] = mRef.GetClassID();
			intArray[2][0] = mRef.GetObjectID();
			
			ptME.WriteArrayOfObjectReferences(strName, intArray);
		}
		public static MigrationReference PXOBJECTREFERENCE_LOAD(IPTMigrationElement ptME, System.String strName)
		{
			MigrationReference[] refHandles = PXOBJECTREFERENCEARRAY_LOAD(ptME, strName);
			// With nothing read, the result is a reference of (-1, -1, 0); the object ID is 0
			// here, while the default constructor sets it to -1.
			if (refHandles == null || 0 == refHandles.Length)
				return new MigrationReference(-1, - 1, 0);
			return refHandles[0];
		}
		public static void PXOBJECTREFERENCEARRAY_SAVE(IPTMigrationElement ptME, System.String strName, MigrationReference[] arRefs)
		{
			// arRefs and every element in it must be non-null; the rows use the same layout as the
			// single-reference save, sized to the reference count.
			int sz = arRefs.Length;
			System.Int32[][] intArray = new System.Int32[3][];
			
			for (int i = 0; i < 3; i++)
			{
				intArray[i] = new System.Int32[sz];
			}
			for (int j = 0; j < sz; j++)
			{
				intArray[0][j] = arRefs[j].GetDependencyType();
				intArray[1][j] = arRefs[j].GetClassID();
				intArray[2][j] = arRefs[j].GetObjectID();
			}
			ptME.WriteArrayOfObjectReferences(strName, intArray);
		}
		public static void PXOBJECTREFERENCEARRAY_SAVE(IPTMigrationElement ptME, System.String strName, XPArrayList arRefs)
		{
			int sz = arRefs.GetSize();
			System.Int32[][] intArray = new System.Int32[3][];
			
			for (int i = 0; i < 3; i++)
			{
				intArray[i] = new System.Int32[sz];
			}
			for (int j = 0; j < sz; j++)
			{
				// Every element of the list must be a MigrationReference, or the cast throws.
				MigrationReference refTemp = (MigrationReference) arRefs.GetElement(j);
				intArray[0][j] = refTemp.GetDependencyType();
				intArray[1][j] = refTemp.GetClassID();
				intArray[2][j] = refTemp.GetObjectID();
			}
			ptME.WriteArrayOfObjectReferences(strName, intArray);
		}
		public static MigrationReference[] PXOBJECTREFERENCEARRAY_LOAD(IPTMigrationElement ptME, System.String strName)
		{
			MigrationReference[] arRefs = null;
			try
			{
				System.Int32[][] intArray = ptME.ReadArrayOfObjectReferences(strName);
				// The count comes from row 0, and rows 1 and 2 must be at least as long. A null
				// result or a shorter row throws inside the try, and any such failure gives a
				// zero-length array.
				int sz = intArray[0].Length;
				arRefs = new MigrationReference[sz];
				for (int i = 0; i < sz; i++)
				{
					arRefs[i] = new MigrationReference();
					arRefs[i].SetDependencyType(intArray[0][i]);
					arRefs[i].SetClassID(intArray[1][i]);
					arRefs[i].SetObjectID(intArray[2][i]);
				}
			}
			catch (System.Exception e)
			{
				arRefs = new MigrationReference[0];
			}
			return arRefs;
		}
	}
}
