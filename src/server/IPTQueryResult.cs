/*
 * Declares a tabular result with column IDs, raw jagged data, a row count and ordering info.
 * Single cells are read by row index and property ID as int, string, XPDateTime, float, double or
 * object, and ContainsPropID tests for a column.
 */
using System;
using com.dalrilia.openfoundation.util;

using xp = com.dalrilia.openfoundation.util;

namespace com.dalrilia.server {
    /// <summary>
    /// Summary description for IPTQueryResult.
    /// </summary>
    public interface IPTQueryResult : IPTUnknown{

        int[] Columns();
        object[][] Data();
        int IsOrdered();
        int[][] OrderedBy();
        int RowCount();
        int ItemAsInt(int nRow, int nPropID);
        string ItemAsString(int nRow, int nPropID);
        XPDateTime ItemAsXPDateTime(int nRow, int nPropID);
        float ItemAsFloat(int nRow, int nPropID);
        double ItemAsDouble(int nRow, int nPropID);
        Object ItemAsObject(int nRow, int nPropID);
        bool ContainsPropID(int nPropID);
    }
}
