/*
 * Declares a profile page with child sections as an object array, a private flag and an int
 * position.
 */
using System;


namespace com.dalrilia.server {
    /// <summary>
    /// Summary description for IPTProfilePage.
    /// </summary>
    public interface IPTProfilePage : IPTObject {
        Object[] GetChildSections();
        void SetChildSections(Object[] Value);
        Boolean GetIsPrivate();
        void SetIsPrivate(Boolean Value);
        int GetPosition();
        void SetPosition(int Value);
    }
}
