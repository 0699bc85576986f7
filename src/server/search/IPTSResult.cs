/*
 * One search hit with a rank. Fields are read through typed getters and can be checked with
 * getFieldExists, and excerpts are requested with caller-supplied start and end delimiters.
 */
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.search
{
    public interface IPTSResult
    {
        int getRank();
        bool getFieldExists(IPTSField field);
        string getFieldAsString(IPTSField field);
        int getFieldAsInt(IPTSField field);
        double getFieldAsDouble(IPTSField field);
        XPDateTime getFieldAsXPDateTime(IPTSField field);
        bool getFieldAsBoolean(IPTSField field);
        object getFieldAsObject(IPTSField field);
        string[] getFieldExcerpts(IPTSField field, string startingDelimiter, string endingDelimiter);
    }
}
