/*
 * Declares an indexed view over gadget content. GetCount gives the entry count and Find returns an
 * int for a gadget ID. Every other getter reads one field of the entry at an index, such as ID,
 * name, column, alignment, the IPTGadget, content arrays, and flags for the title bar, help,
 * refresh and user interface.
 */
using System;

namespace com.dalrilia.server {
    /// <summary>
    /// Summary description for IPTMyPortalGadgetContent.
    /// </summary>
    public interface IPTMyPortalGadgetContent : IPTUnknown {
        int GetCount();
        int Find(int nGadgetID);
        int GetGadgetID(int nIndex);
        string GetGadgetName(int nIndex);
        int GetGadgetAlignment(int nIndex);
        IPTGadget GetGadget(int nIndex);
        Boolean GetEnabled(int nIndex);
        int GetGadgetColumn(int nIndex);
        object[][] GetContent(int nIndex);
        int GetTopicPos(int nIndex);
        Boolean GetSuppressTitleBar(int nIndex);
        Boolean GetHasHelpURL(int nIndex);
        String GetDisabledMessage(int nIndex);
        Boolean GetSupportsUserInterface(int nIndex);
        int GetSupportsPersonalization(int nIndex);
        Boolean GetHasRefreshButton(int nIndex);
        String GetGadgetUUID(int nIndex);
        object[][] GetCollapsedOrErrorContent(int iIndex);
    }
}
