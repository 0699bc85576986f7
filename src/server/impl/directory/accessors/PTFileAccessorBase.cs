/*
 * Provides the attach-and-serve logic shared by accessors that read a document from a file path.
 * The constructor gets a search property extractor from InternalSession's search service.
 * AttachToDocument reads a format ID and a path from a property bag, gives the path to that
 * extractor, asks the subclass's CheckDocumentValidity and only then sets m_bAttached. The methods
 * that use the path (URL info, extension, indexing copy, card name) throw until that flag is set.
 * Subclasses supply identity, fields and validity through the abstract members, and each public
 * method rethrows failures as a logged XPException.
 */
using System;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.search;
using com.dalrilia.openlog;
using com.dalrilia.openfoundation.io;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.directory.providers;

namespace com.dalrilia.server.impl.directory.accessors
{
    public abstract class PTFileAccessorBase : PTBase, IPTAccessor
    {
        /// <summary>
        /// Passed to ProviderUtilities.CopyFile as the attempt count when WriteIndexingFile copies
        /// the document.
        /// </summary>
        protected const int NUM_COPY_ATTEMPTS = 20;
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTFileAccessorBase));

        /// <summary>
        /// Set true only as the last step of a successful AttachToDocument. Every base method that
        /// reads m_sFullFileName throws while this is false.
        /// </summary>
        protected bool m_bAttached = false;
        /// <summary>
        /// Holds the value read from the bag's PTC_FILE entry. It is assigned before the empty-name
        /// and validity checks run.
        /// </summary>
        protected string m_sFullFileName = null;
        /// <summary>
        /// Created once per accessor in the constructor and given the current path on each
        /// AttachToDocument.
        /// </summary>
        protected ISearchPropertyExtractor _extractor;

        public PTFileAccessorBase() : base()
        {
            m_bAttached = false;

            // The search service must already be available when the accessor is constructed,
            // because the extractor comes from it.
            ISearchService searchService = InternalSession.GetSearchService();
            if (searchService == null)
            {
                ThrowException("OpenKernelSearch service not initialized.", -2147204351);
            }
            logger.Debug("Creating OpenKernelSearch property extractor.");
            _extractor = searchService.CreatePropertyExtractor();
            if (_extractor == null)
            {
                ThrowException("OpenKernelSearch unable to create propery extractor.", -2147204351);
            }
        }


        #region IPTAccessor Members

        /// <summary>
        /// AttachToDocument.
        /// </summary>
        /// <param pBagDocumentLocation="pBagDocumentLocation">IXPPropertyBag</param>
        /// <param pSession="pSession">IPTSession</param>
        /// <returns>void</returns>
        /// <exception cref="XPException"/>
        /// 
        public virtual void AttachToDocument(IXPPropertyBag pBagDocumentLocation, IPTSession pSession)
        {
            try
            {
                // A null bag is rejected before any read; the catch below also wraps this error
                // and records both arguments in the description.
                if (null == pBagDocumentLocation)
                {
                    throw ThrowException("PropertyBag with document location is null", -2147024809);
                }

                //
                //Make sure property bag has proper format
                //
                int iFormatID = pBagDocumentLocation.ReadAsInt("PTC_PBAGFORMAT");

                // The bag must declare format 4000, the same literal that
                // GetDocumentLocationFormatID returns. Any other value rejects the attach before
                // the path is read.
                if (iFormatID != 4000)
                {
                    throw ThrowException("Error in PTFileAccessor.AttachToDocument, the PropertyBag is not in the File format.", -2147205114);
                }

                //
                //Get full path to file
                //
                m_sFullFileName = pBagDocumentLocation.ReadAsString("PTC_FILE");

                // A whitespace-only name counts as missing: "   " trims to length 0 and is
                // rejected, as is null.
                if ((null == m_sFullFileName) || (0 == XPStringUtility.Trim(m_sFullFileName).Length))
                {
                    throw ThrowException("Error in PTFileAccessor.AttachToDocument, the file name was not supplied.", -2147205114);
                }

                // Configure the OpenKernelSearch Property Extractor...
                _extractor.SetFilePath(m_sFullFileName);

                // For Files, we first need to check and ensure the document is a proper file.

                logger.Debug("Checking document validity for file {0}", m_sFullFileName);

                // The subclass check runs after m_sFullFileName and the extractor both hold the
                // path. A false result throws, so the flag below is not set.
                if (!CheckDocumentValidity())
                {
                    throw ThrowException("Error in PTFileAccessorBase.AttachToDocument, document " + m_sFullFileName + " has the wrong type.",
                                                -2147467259);
                }

                // Reached only after the bag, the path and the subclass check have all passed.
                m_bAttached = true;
            }
            catch (Exception e)
            {
                // Pairs each argument name with its value, so the warning and the XPException
                // message record what the caller passed.
                String sDescription = Global.DescribeFuncForError(e, "PTFileAccessorBase.AttachToDocument",
                                                "pBagDocumentLocation", pBagDocumentLocation,
                                                "pSession", pSession
                                                );
                logger.Warn(e, sDescription);
                throw XPException.GetInstance(sDescription, e);
            }
        }

        /// <summary>
        /// GetURLInfo.
        /// </summary>
        /// <returns>string</returns>
        /// <exception cref="XPException"/>
        /// 
        public virtual String GetURLInfo()
        {
            try
            {
                if (!m_bAttached)
                {
                    throw ThrowException("Accessor is not attached to a document", -2147205117);
                }

                // Once attached, the result is always an empty string, never null.
                return "";
            }
            catch (Exception e)
            {
                String sDescription = Global.DescribeFuncForError(e, "PTFileAccessorBase.GetURLInfo");
                logger.Warn(e, sDescription);
                throw XPException.GetInstance(sDescription, e);
            }
        }

        /// <summary>
        /// GetFileExtension.
        /// </summary>
        /// <returns>string</returns>
        /// <exception cref="XPException"/>
        /// 
        public virtual String GetFileExtension()
        {
            try
            {
                if (!m_bAttached)
                {
                    throw ThrowException("Accessor is not attached to a document", -2147205117);
                }

                // A null from ProviderUtilities.GetExtension is turned into "", so callers never
                // receive null.
                String sFileExt = ProviderUtilities.GetExtension(m_sFullFileName);

                if (null == sFileExt)
                {
                    sFileExt = "";
                }

                return sFileExt;
            }
            catch (Exception e)
            {
                String sDescription = Global.DescribeFuncForError(e, "PTFileAccessorBase.GetFileExtension");
                logger.Warn(e, sDescription);
                throw XPException.GetInstance(sDescription, e);
            }
        }

        /// <summary>
        /// WriteIndexingFile.
        /// </summary>
        /// <param sFullFilePath="sFullFilePath">string</param>
        /// <returns>void</returns>
        /// <exception cref="XPException"/>
        /// 
        public virtual void WriteIndexingFile(String sFullFilePath)
        {
            try
            {
                if (!m_bAttached)
                {
                    throw ThrowException("Accessor is not attached to a document", -2147205117);
                }

                logger.Debug("PTFileAccessorBase.WriteIndexingFile copying file {0}", m_sFullFileName);
                // The source is the attached path and the destination is chosen by the caller;
                // copy failures are wrapped by the catch below.
                ProviderUtilities.CopyFile(m_sFullFileName, sFullFilePath, NUM_COPY_ATTEMPTS);
            }
            catch (Exception e)
            {
                String sDescription = Global.DescribeFuncForError(e, "PTFileAccessorBase.WriteIndexingFile",
                                                "sFullFilePath", sFullFilePath
                                                );
                logger.Warn(e, sDescription);
                throw XPException.GetInstance(sDescription, e);
            }
        }

        /// <summary>
        /// DocumentSummary.
        /// </summary>
        /// <returns>string</returns>
        /// <exception cref="XPException"/>
        /// 
        public virtual String DocumentSummary()
        {
            try
            {
                throw ThrowException("Not implemented", -2147467263);
            }
            catch (Exception e)
            {
                String sDescription = Global.DescribeFuncForError(e, "PTFileAccessorBase.DocumentSummary");
                logger.Warn(e, sDescription);
                throw XPException.GetInstance(sDescription, e);
            }
        }

        /// <summary>
        /// GetSuggestedCardName.
        /// </summary>
        /// <returns>string</returns>
        /// <exception cref="XPException"/>
        /// 
        public virtual String GetSuggestedCardName()
        {
            try
            {
                if (!m_bAttached)
                {
                    throw ThrowException("Accessor is not attached to a document", -2147205117);
                }

                // The card name is built from xpFile.GetName(), not from the full path string.
                XPFile xpFile = new XPFile(m_sFullFileName);

                String sFileName = xpFile.GetName();

                //Remove file extension
                int iExtenIndex = XPStringUtility.IndexOf(sFileName, '.');

                // The cut happens at the first dot, so "report.final.docx" becomes "report". An
                // index of -1 (no dot) or 0 (e.g. ".profile") returns the whole name.
                if (iExtenIndex <= 0)
                    return sFileName;

                String sCardName = XPStringUtility.Substring(sFileName, 0, iExtenIndex);

                logger.Debug("Returning suggested card name {0} based on file name.", sCardName);

                return sCardName;
            }
            catch (Exception e)
            {
                String sDescription = Global.DescribeFuncForError(e, "PTFileAccessorBase.GetSuggestedCardName");
                logger.Warn(e, sDescription);
                throw XPException.GetInstance(sDescription, e);
            }
        }

        /// <summary>
        /// GetDocumentLocationFormatID.
        /// </summary>
        /// <returns>int</returns>
        /// <exception cref="XPException"/>
        /// 
        public virtual int GetDocumentLocationFormatID()
        {
            try
            {
                // This is the same literal AttachToDocument requires in PTC_PBAGFORMAT. The two
                // are written separately, so keep them equal when changing either.
                return 4000;
            }
            catch (Exception e)
            {
                String sDescription = Global.DescribeFuncForError(e, "PTFileAccessorBase.GetDocumentLocationFormatID");
                logger.Warn(e, sDescription);
                throw XPException.GetInstance(sDescription, e);
            }
        }

        /// <summary>
        /// QueryCapability.
        /// </summary>
        /// <param capability="capability">int</param>
        /// <returns>int</returns>
        /// <exception cref="XPException"/>
        /// 
        public virtual int QueryCapability(int capability)
        {
            try
            {
                // Valid IDs are 0, 1 and 2; for example, 3 or -1 throws. Within that range, 0
                // answers 0 while 1 and 2 answer 1.
                if ((capability < 0) ||
                    (capability >= 3))
                {
                    throw ThrowException("Error in PTFileAccessor.QueryCapability, invalid capability ID " + capability,
                                                -2147205114);
                }

                int iRet = 0;

                switch (capability)
                {
                    case 0:
                        iRet = 0;
                        break;

                    case 1:
                        iRet = 1;
                        break;

                    case 2:
                        iRet = 1;
                        break;

                    default:
                        iRet = 0;
                        break;
                }

                return iRet;
            }
            catch (Exception e)
            {
                String sDescription = Global.DescribeFuncForError(e, "PTFileAccessorBase.QueryCapability",
                                                "capability", capability
                                                );
                logger.Warn(e, sDescription);
                throw XPException.GetInstance(sDescription, e);
            }
        }

        #endregion
        #region IPTAccessor Abstract Methods
        /// <summary>
        /// AttachToDocument calls this once the path is stored in m_sFullFileName and the
        /// extractor; return false to reject the document.
        /// </summary>
        protected abstract bool CheckDocumentValidity();

        /// <summary>
        /// Subclasses implement these members. PTFileAccessor returns fixed values and checks
        /// attachment only in GetFields and GetDocumentImageUUID.
        /// </summary>
        public abstract String GetName();
        public abstract String GetDescription();
        public abstract Object[][] GetFields();
        public abstract Object[][] GetSuggestedDocumentTypeMapEntries();
        public abstract Object[][] GetCommonFields();
        public abstract String GetAccessorCLSID();
        public abstract String GetDocumentImageUUID();
        public abstract String GetImageUUID();
        #endregion

    }
}
