/*
 * Declares a profile section with child properties as an object array and a query of its
 * properties.
 */
using System;
using xp = com.dalrilia.openfoundation.util;

namespace com.dalrilia.server {
    /// <summary>
    /// Summary description for IPTProfileSection.
    /// </summary>
    public interface IPTProfileSection : IPTObject {
        Object[] GetChildProperties();
        void SetChildProperties(Object[] Value);
        IPTQueryResult GetProperties();
    }
}
