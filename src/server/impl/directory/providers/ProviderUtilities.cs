/*
 * Static helpers for the directory providers: they split a file path into folder, name and
 * extension, drop incomplete key/value rows, copy a file with retries, and invoke a web service
 * with retries. The only shared state is the static failedrequests counter, which TryTryAgain
 * increments and resets and which every call in the process shares. ParseFilePath returns its
 * parts at the positions named by the PARSE_FILEPATH_ constants.
 */
using System;
using com.dalrilia.server.impl.core;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.soap;
using com.dalrilia.openfoundation.io;
using com.dalrilia.server.impl.webservice;
using com.dalrilia.openkernel.http;

namespace com.dalrilia.server.impl.directory.providers
{
    public class ProviderUtilities 
    {
        public ProviderUtilities()
        {
        }

        /// <summary>
        /// The first three values are the indexes of path, name and extension in the array that
        /// ParseFilePath returns.
        /// </summary>
        public const int PARSE_FILEPATH_PATH = 0;
        public const int PARSE_FILEPATH_NAME = 1;
        public const int PARSE_FILEPATH_EXT = 2;
        public const int PARSE_FILEPATH_INVALID = 3;

        public static string GetExtension(string fullPath)
        {
            // The dot search below runs on the value GetName returns rather than on fullPath
            // itself.
            XPFile file = new XPFile(fullPath);
            string filename = file.GetName();

            if (filename == null)
            {
                return null;
            }

            int lastIndex = XPStringUtility.LastIndexOf(filename, '.');
            // A missing dot and a dot in the last position both give null, so report. yields null.
            // A name whose only dot comes first, such as .profile, yields profile, because index 0
            // passes this check.
            if (lastIndex < 0 || lastIndex + 1 >= filename.Length)
            {
                return null;
            }

            string ext = XPStringUtility.Substring(filename, lastIndex + 1);
            return ext;
        }

        //This assumes that the path passed in is a file
        public static string[] ParseFilePath(string fullPath)
        {
            // this works under the assumption that ONLY the FILENAME (excluding
            // path) should have a period in it before the extension
            int lastslash = XPStringUtility.LastIndexOf(fullPath, "\\");
            // A backslash always wins: the forward slash is searched only when there is no
            // backslash at all, so in a/b\c.txt the split point is the backslash.
            if (lastslash == -1)
            {
                lastslash = XPStringUtility.LastIndexOf(fullPath, "/");
            }

            int lastPeriod = XPStringUtility.LastIndexOf(fullPath, '.');
            // A last separator after the last dot means that dot sits in a folder name, as in
            // C:\v1.2\readme, and the path is rejected with null instead of split.
            if (lastslash != -1 && lastPeriod != -1 && lastslash > lastPeriod)
            {
                return null;
            }
            string path;
            string ext;
            if (lastslash != -1)
            {
                // The path excludes the final separator. For C:\dir\report.doc, lastslash is 6 and
                // lastPeriod is 13, so the path is C:\dir and the extension below is doc.
                path = XPStringUtility.Substring(fullPath, 0, lastslash);
            }
            else
            {
                // With no separator, lastslash stays -1, so the name extraction below starts at
                // index 0.
                path = "";
            }
            if (lastPeriod != -1)
            {
                ext = XPStringUtility.Substring(fullPath, lastPeriod + 1);
            }
            else
            {
                ext = "";
                // Moving lastPeriod to the end lets the same name extraction take everything after
                // the separator when there is no extension.
                lastPeriod = fullPath.Length;
            }
            string name = XPStringUtility.Substring(fullPath, lastslash + 1, lastPeriod);
            string[] split = {path, name, ext};
            return split;
        }

        public static string GUIDToString(string guid)
        {
            return null;
        }

        public static object[][] FilterOutNullData(object[][] obj)
        {
            // A null input comes back as null, not as an empty array.
            if (null == obj)
            {
                return obj;
            }
            XPArrayList list = new XPArrayList();
            for(int i=0;i<obj.Length;i++)
            {
                // Each row must be non-null and hold at least two entries, or indexing it throws.
                // Rows with a null first or second entry are dropped and kept rows are cut to two
                // entries, so {a,1},{null,2},{c,null} becomes {a,1}.
                if (obj[i][0] != null && null != obj[i][1]) // Note: toString fails on a "NULL" object
                {
                    object[] objs = new object[2];
                    objs[0] = obj[i][0];
                    objs[1] = obj[i][1];
                    list.Add(objs);
                }
            }
            int size = list.GetSize();
            object[][] retObj = new object[size][]; 
            for (int i = 0; i < size; i++)
            {
               retObj[i] = new object[2];
            }

            for(int i=0;i<list.GetSize();i++)
            {
                retObj[i]=(object[])list.GetElement(i);
            }
            return retObj;
        }

        /*
         * Copies a file to the target path, making up to numAttempts attempts
         */
        public static void CopyFile(string sourceFilePath, string targetFilePath, int numAttempts)
        {
            // A numAttempts of zero or less skips the loop, leaves ioe null, and ends in the
            // generic XPIOException below.
            bool success = false;
            XPIOException ioe = null;

            // Each attempt reopens both files, so a retry starts the copy again from the first
            // byte. Only XPIOException is caught; any other exception leaves on the first attempt.
            for (int i = 0; i < numAttempts; i++)
            {
                try
                {
                    XPFileInputStream inputStream = new XPFileInputStream(sourceFilePath);
                    XPFileOutputStream outputStream = new XPFileOutputStream(targetFilePath);
                    // really don't want to do this, but don't really have any
                    // other option right now
                    int size = 1024;
                    byte[] obuf = new byte[size];
                    // The loop copies while GetAvailableBytes reports data, and writes only the
                    // count that Read returned, so a short final block is not padded with leftover
                    // buffer bytes.
                    while (inputStream.GetAvailableBytes() > 0)
                    {
                        int read = inputStream.Read(obuf);
                        outputStream.Write(obuf, 0, read);
                    }
                    inputStream.Close();
                    outputStream.Close();
                    success = true;
                    break;
                }
                catch (XPIOException e)
                {
                    ioe = e;
                }
            }
            if (!success)
            {
                // When every attempt has failed, the exception from the last attempt is the one
                // thrown.
                if (ioe != null)
                {
                    throw ioe;
                }
                throw new XPIOException(
                    "ProviderUtilities.CopyFile() failed to copy file " + sourceFilePath + " to " + targetFilePath);
            }
        }

        /***
         * Make multiple attempts to call web service.
         */
        private static int failedrequests = 0;

        /// <summary>
        /// Invokes the service up to RETRY_FAILED_SOAP_CONNECT_X_TIMES times. Only a PTException
        /// with error code -2147201112 is retried, after a 300 ms pause; any other exception is
        /// rethrown immediately. If every try fails with that code, the last one is rethrown.
        /// </summary>
        public static void TryTryAgain(PTWebService service, ISOAPEnvelope env, string url, string action, IOKHttpSession http)
        {
            int ntries = 0;
            bool started = false;
            // The loop ends only on success. When the final try fails, ntries equals the limit, so
            // the catch always throws.
            while((ntries < RETRY_FAILED_SOAP_CONNECT_X_TIMES) && (started == false)) 
            {
                try
                {
                    ntries++;
                    service.Invoke(env, url, action, http);
                    started = true;
                    // Any success clears the shared counter, so only failures with no success
                    // between them, from any caller, count toward the limit of 50.
                    failedrequests = 0;
                }
                catch (XPException e)
                {
                    started = false;
                    if (e is com.dalrilia.server.marshalers.PTException)
                    {
                        failedrequests++;
                        // This check runs before the error code is looked at, so once the counter
                        // passes 50 even the retryable code aborts. With the counter at 50, the
                        // next PTException makes it 51 and raises error 282611 instead of
                        // retrying.
                        if (failedrequests > 50)
                        {
                            throw PTBase.ThrowExceptionStatic(
                                "This operation will be interrupted because web service invocation has failed in more than half of the requests."
                                , 282611);
                        }
                        com.dalrilia.server.marshalers.PTException pte = (com.dalrilia.server.marshalers.PTException)e;
                        // With the limit of 3, a retryable failure on the first or second try
                        // sleeps 300 ms, and one on the third try is rethrown. The longest total
                        // pause is therefore 600 ms.
                        if (pte.GetErrorCode() == -2147201112 && ntries < RETRY_FAILED_SOAP_CONNECT_X_TIMES)
                        {
                            XPThread.Sleep(300);
                        }
                        else
                        {
                            throw pte;
                        }
                    }
                    else 
                    {
                        throw e;
                    }
                }
            }
        }

        /// <summary>
        /// This counts every try, including the first.
        /// </summary>
        public const int RETRY_FAILED_SOAP_CONNECT_X_TIMES = 3;
    }

}
