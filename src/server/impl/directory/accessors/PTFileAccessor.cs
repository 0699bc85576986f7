/*
 * Describes a generic file accessor built on PTFileAccessorBase. It supplies a fixed name,
 * description, identifiers, field list and suggested document-type map entries, and accepts every
 * attached file as valid without opening it. The base class does the attaching and all work on the
 * file path. Here only GetFields and GetDocumentImageUUID require m_bAttached, which the base's
 * AttachToDocument sets; the other getters answer before any attach. Every public method passes
 * any exception to Global.DescribeFuncForError, logs the result as a warning and rethrows it
 * wrapped in an XPException.
 */
using System;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.openfoundation.io;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.directory.providers;

namespace com.dalrilia.server.impl.directory.accessors
{
    public class PTFileAccessor : PTFileAccessorBase, IPTAccessor
    {
        /// <summary>
        /// Returned by both GetAccessorCLSID and GetImageUUID, so the accessor and its image report
        /// one identifier.
        /// </summary>
        public const String PTFILEACCESSOR_CLSID = "{F8F6B82F-53C6-11D2-88B7-006008168DE5}";
        /// <summary>
        /// Returned by GetDocumentImageUUID once attached, and distinct from PTFILEACCESSOR_CLSID.
        /// </summary>
        public const String FILEIMAGE_CLSID = "{47C7EA11-7B19-11d2-88CB-006008168DE5}";

        /// <summary>
        /// Logs under the Search component, while the base class's logger uses Directory, so
        /// warnings from one accessor object can appear under two components.
        /// </summary>
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(PTFileAccessor));

        /// <summary>
        /// GetCommonFields returns this same static array on every call, so a caller that writes
        /// into it changes what later callers see. Row 0 holds the field name and row 1 its
        /// description.
        /// </summary>
        protected static readonly Object[][] FILE_COMMON_FIELDS = 
        { 
            new Object[] {"Dalrilia Document Format"}, 
            new Object[] { "The Dalrilia Document Format represents the format of the source document (e.g. Microsoft Word or Lotus Notes)" } 
        };

        /// <summary>
        /// GetSuggestedDocumentTypeMapEntries returns this shared array as is. Both rows have three
        /// columns that line up by index; for example, column 0 pairs 1000 with "*.txt". Any new
        /// entry needs a cell in both rows.
        /// </summary>
        protected static readonly Object[][] FILE_DTM_ENTRIES = 
        { 
            new Object[] { 1000, 1000, 1001 }, 
            new Object[] { "*.txt", "*.log", "text/plain" } 
        };
        /// <summary>
        /// CheckDocumentValidity.
        /// </summary>
        /// <returns>bool</returns>
        /// 
        protected override bool CheckDocumentValidity()
        {
            //
            //We're assuming everything is okay, since we can't test, without actually
            //opening the file.
            //
            logger.Debug("PTFileAccessor.AttachToDocument : Successfully attached, read document location {0} from PropertyBag.", m_sFullFileName);

            // Because this always returns true, AttachToDocument on this class fails only on the
            // base's own bag and file-name checks.
            return true;
        }

        /// <summary>
        /// GetFields.
        /// </summary>
        /// <returns>Object[] []</returns>
        /// <exception cref="XPException"/>
        /// 
        public override Object[][] GetFields()
        {
            try
            {
                // The check sits inside the try, so the not-attached error is also logged and
                // rewrapped by the catch below.
                if (!m_bAttached)
                {
                    throw ThrowException("PTFileAccessor is not attached to a document", -2147205117);
                }

                // A fresh 1-by-2 jagged array is built on each call, unlike the shared arrays, so
                // callers may change it freely.
                Object[][] sRes = new Object[1][];

                // Allocates each row's two cells; with a single row the loop runs once.
                for (int i = 0; i < 1; i++)
                {
                    sRes[i] = new Object[2];
                }

                sRes[0][0] = "Dalrilia Document Format";
                // The value is the same for every attached path and extension.
                String s = "Windows File";
                sRes[0][1] = s;

                return sRes;
            }
            catch (Exception e)
            {
                // The function name passed here labels both the logged warning and the message of
                // the wrapped exception.
                String sDescription = Global.DescribeFuncForError(e, "PTFileAccessor.GetFields");
                logger.Warn(e, sDescription);
                throw XPException.GetInstance(sDescription, e);
            }
        }

        /// <summary>
        /// GetDocumentImageUUID.
        /// </summary>
        /// <returns>string</returns>
        /// <exception cref="XPException"/>
        /// 
        public override String GetDocumentImageUUID()
        {
            try
            {
                // Calling this before a successful AttachToDocument throws, even though the
                // returned constant does not depend on the document.
                if (!m_bAttached)
                {
                    throw ThrowException("PTFileAccessor is not attached to a document", -2147205117);
                }

                return FILEIMAGE_CLSID;
            }
            catch (Exception e)
            {
                String sDescription = Global.DescribeFuncForError(e, "PTFileAccessor.GetDocumentImageUUID");
                logger.Warn(e, sDescription);
                throw XPException.GetInstance(sDescription, e);
            }
        }

        /// <summary>
        /// GetName.
        /// </summary>
        /// <returns>string</returns>
        /// <exception cref="XPException"/>
        /// 
        public override String GetName()
        {
            try
            {
                // There is no attach check, so this works on a freshly built accessor.
                return "File Accessor";
            }
            catch (Exception e)
            {
                String sDescription = Global.DescribeFuncForError(e, "PTFileAccessor.GetName");
                logger.Warn(e, sDescription);
                throw XPException.GetInstance(sDescription, e);
            }
        }

        /// <summary>
        /// GetDescription.
        /// </summary>
        /// <returns>string</returns>
        /// <exception cref="XPException"/>
        /// 
        public override String GetDescription()
        {
            try
            {
                return "The File Accessor is used to generically access all Windows files.  It enables Dalrilia to access file system properties (such as File Name), but does not attempt to extract metadata from the file.";
            }
            catch (Exception e)
            {
                String sDescription = Global.DescribeFuncForError(e, "PTFileAccessor.GetDescription");
                logger.Warn(e, sDescription);
                throw XPException.GetInstance(sDescription, e);
            }
        }

        /// <summary>
        /// GetAccessorCLSID.
        /// </summary>
        /// <returns>string</returns>
        /// <exception cref="XPException"/>
        /// 
        public override String GetAccessorCLSID()
        {
            try
            {
                return PTFILEACCESSOR_CLSID;
            }
            catch (Exception e)
            {
                String sDescription = Global.DescribeFuncForError(e, "PTFileAccessor.GetAccessorCLSID");
                logger.Warn(e, sDescription);
                throw XPException.GetInstance(sDescription, e);
            }
        }

        /// <summary>
        /// GetCommonFields.
        /// </summary>
        /// <returns>Object[] []</returns>
        /// <exception cref="XPException"/>
        /// 
        public override Object[][] GetCommonFields()
        {
            try
            {
                return FILE_COMMON_FIELDS;
            }
            catch (Exception e)
            {
                String sDescription = Global.DescribeFuncForError(e, "PTFileAccessor.GetCommonFields");
                logger.Warn(e, sDescription);
                throw XPException.GetInstance(sDescription, e);
            }
        }

        /// <summary>
        /// GetImageUUID.
        /// </summary>
        /// <returns>string</returns>
        /// <exception cref="XPException"/>
        /// 
        public override String GetImageUUID()
        {
            try
            {
                // Returns the accessor identifier, not FILEIMAGE_CLSID, so this and
                // GetDocumentImageUUID give different values.
                return PTFILEACCESSOR_CLSID;
            }
            catch (Exception e)
            {
                String sDescription = Global.DescribeFuncForError(e, "PTFileAccessor.GetImageUUID");
                logger.Warn(e, sDescription);
                throw XPException.GetInstance(sDescription, e);
            }
        }

        /// <summary>
        /// GetSuggestedDocumentTypeMapEntries.
        /// </summary>
        /// <returns>Object[] []</returns>
        /// <exception cref="XPException"/>
        /// 
        public override Object[][] GetSuggestedDocumentTypeMapEntries()
        {
            try
            {
                // Needs no attach, so callers can read the suggestions before any document is
                // chosen.
                return FILE_DTM_ENTRIES;
            }
            catch (Exception e)
            {
                String sDescription = Global.DescribeFuncForError(e, "PTFileAccessor.GetSuggestedDocumentTypeMapEntries");
                logger.Warn(e, sDescription);
                throw XPException.GetInstance(sDescription, e);
            }
        }
    }
}
