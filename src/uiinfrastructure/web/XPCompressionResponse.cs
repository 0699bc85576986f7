/*
 * Wraps an IXPResponse so the body passes through an HttpCompressionOutputStream created on first
 * use. Callers choose once between the byte stream from GetOutputStream and the UTF-8 writer
 * behind Write and WriteLine. streamType records that choice, and the other path then throws.
 * Header and content-type calls are forwarded and also update compressionUtil.
 * ClearUnderlyingObject ends the response by flushing the writer and closing the stream.
 */
using com.dalrilia.openfoundation.io;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.web;
using com.dalrilia.uiinfrastructure.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using System;
using System.Text;
using System.IO;

namespace com.dalrilia.uiinfrastructure.web {

    public class XPCompressionResponse : IXPResponse {
        
        private static OpenLogger log = OpenLogService.GetLogger(OpenLogService.GetComponent("UI_Infrastructure"), "com.dalrilia.uiinfrastructure.web.XPCompressionResponse");
        
        /// <summary>
        /// Shared with the stream this creates. Changes made here by AddHeader or SetContentType
        /// affect the output only until that stream commits.
        /// </summary>
        internal IHttpCompressionUtil compressionUtil;
        
        private IXPResponse xpResponse = null;
        
        private HttpCompressionOutputStream outStream = null;
        
        private StreamWriter writer = null;
        
        /// <summary>
        /// Stays UNINITIALIZED until a stream or writer is made; Clear and ClearUnderlyingObject
        /// set it back.
        /// </summary>
        private int streamType = UNINITIALIZED;
        
        private const int UNINITIALIZED = 0;
        
        private const int OUTSTREAM = 1;
        
        private const int PRINTWRITER = 2;
        
        public XPCompressionResponse(IXPResponse _response, IHttpCompressionUtil compressionUtil) {
            this.xpResponse = _response;
            this.compressionUtil = compressionUtil;
        }
        
        private HttpCompressionOutputStream createOutputStream() {
            try {
                log.Debug("Creating a new compression output stream.");
                // Requires the wrapped response to be an XPResponse; any other type fails this
                // cast, and the exception is rethrown through XPException.GetInstance.
                return new HttpCompressionOutputStream(((XPResponse)(this.xpResponse)).GetUnderlyingObject(), this.compressionUtil);
            }
            catch (Exception exc) {
                throw XPException.GetInstance(exc);
            }
        }
        
        public virtual XPOutputStream GetOutputStream() {
            try {
                if ((this.streamType == OUTSTREAM)) {
                    // Each call wraps the same outStream in a new XPOutputStream.
                    return new XPOutputStream(this.outStream);
                }
                if ((this.streamType == PRINTWRITER)) {
                    throw new XPIllegalStateException(
                        "Cannot return OutputStream: PrintWriter initialized by getWriter()");
                }
                this.outStream = this.createOutputStream();
                this.streamType = OUTSTREAM;
                return new XPOutputStream(this.outStream);
            }
            catch (Exception exc) {
                throw XPException.GetInstance(exc);
            }
        }

        private StreamWriter GetWriter()  
        {
            try {
                if ((this.streamType == PRINTWRITER)) {
                    return this.writer;
                }
                if ((this.streamType == OUTSTREAM)) {
                    throw new XPIllegalStateException(
                        "Cannot return PrintWriter(): OutputStream already returned by getOutputStream()");
                }
                this.outStream = this.createOutputStream();
                // Both temporary writers sit on outStream with UTF-8 without a byte-order mark,
                // and only their BaseStream and Encoding are kept, so the result writes to
                // outStream in that encoding. Characters stay in the writer's buffer until Flush,
                // so the stream makes its compression choice only when they arrive.
                writer = new StreamWriter(new StreamWriter(outStream, new UTF8Encoding(false)).BaseStream, new StreamWriter(outStream, new UTF8Encoding(false)).Encoding);
                this.streamType = PRINTWRITER;
                return this.writer;
            }
            catch (Exception exc) {
                throw XPException.GetInstance(exc);
            }
        }
        
        /// <summary>
        /// Names are compared case-sensitively, so only these exact spellings get the special
        /// handling.
        /// </summary>
        public virtual void AddHeader(string name, string _value) {
            try {
                if ((name == null)) {
                    return;
                }
                // The marker is consumed here: it disables compression and is never forwarded to
                // the response.
                if ((name.Equals("X-PT-NOCOMPRESSION") == true)) {
                    log.Debug("The response header, X-PT-NOCOMPRESSION, was found. Disabling compression.");
                    this.compressionUtil.DisableCompression();
                    return;
                }
                this.xpResponse.AddHeader(name, _value);
                // The header is forwarded first, then compression is disabled in compressionUtil,
                // which the stream consults when it commits.
                if ((name.Equals("Content-Encoding") == true)) {
                    log.Debug("The response header, Content-Encoding, was found. Disabling compression.");
                    this.compressionUtil.DisableCompression();
                }
                if ((name.Equals("Content-Type") == true)) {
                    this.compressionUtil.SetContentType(_value);
                }
            }
            catch (Exception exc) {
                throw XPException.GetInstance(exc);
            }
        }
        
        public virtual void SetContentType(string _value) {
            try {
                this.xpResponse.SetContentType(_value);
                // A null value still reaches the wrapped response but is not passed to
                // compressionUtil.
                if ((_value != null)) {
                    this.compressionUtil.SetContentType(_value);
                }
            }
            catch (Exception exc) {
                throw XPException.GetInstance(exc);
            }
        }
        
        /// <summary>
        /// The writer is flushed first so its buffered characters reach outStream before the stream
        /// flushes. Flushing a stream that holds 1 to 64 uncommitted bytes sends them uncompressed.
        /// </summary>
        public virtual void Flush() {
            try {
                if ((this.writer != null)) {
                    this.writer.Flush();
                }
                if ((this.outStream != null)) {
                    this.outStream.Flush();
                }
            }
            catch (Exception exc) {
                throw XPException.GetInstance(exc);
            }
        }
        
        /// <summary>
        /// Every Write and WriteLine goes through GetWriter, so the first call fixes writer mode,
        /// and it throws XPIllegalStateException if GetOutputStream was used.
        /// </summary>
        public virtual void Write(char c) {
            try {
                this.GetWriter().Write(c);
            }
            catch (Exception exc) {
                throw XPException.GetInstance(exc);
            }
        }
        
        public virtual void Write(object o) {
            try {
                this.GetWriter().Write(o);
            }
            catch (Exception exc) {
                throw XPException.GetInstance(exc);
            }
        }
        
        public virtual void Write(string s) {
            try {
                this.GetWriter().Write(s);
            }
            catch (Exception exc) {
                throw XPException.GetInstance(exc);
            }
        }
        
        public virtual void Write(char[] s) {
            try {
                this.GetWriter().Write(s);
            }
            catch (Exception exc) {
                throw XPException.GetInstance(exc);
            }
        }
        
        public virtual void WriteLine(char c) {
            try {
                this.GetWriter().WriteLine(c);
            }
            catch (Exception exc) {
                throw XPException.GetInstance(exc);
            }
        }
        
        public virtual void WriteLine(object o) {
            try {
                this.GetWriter().WriteLine(o);
            }
            catch (Exception exc) {
                throw XPException.GetInstance(exc);
            }
        }
        
        public virtual void WriteLine(string s) {
            try {
                this.GetWriter().WriteLine(s);
            }
            catch (Exception exc) {
                throw XPException.GetInstance(exc);
            }
        }
        
        public virtual void WriteLine(char[] s) {
            try {
                this.GetWriter().WriteLine(s);
            }
            catch (Exception exc) {
                throw XPException.GetInstance(exc);
            }
        }
        
        public virtual void AddCookie(XPCookie cookie) {
            this.xpResponse.AddCookie(cookie);
        }
        
        /// <summary>
        /// Drops the stream and writer without flushing or closing them; anything still buffered in
        /// them is not written here. The next write creates a new stream.
        /// </summary>
        public virtual void Clear() {
            this.xpResponse.Clear();
            this.outStream = null;
            this.writer = null;
            this.streamType = UNINITIALIZED;
        }
        
        public virtual void ClearUnderlyingObject() {
            // The end of the response: the writer's characters and the stream's buffered or
            // compressed bytes (with the gzip/deflate trailer) go out before the stream is dropped.
            if ((this.writer != null)) {
                this.writer.Flush();
            }
            if ((this.outStream != null)) {
                this.outStream.Close();
            }
            this.xpResponse.ClearUnderlyingObject();
            // The reset lets a reused wrapper start over with a new stream on its next write.
            this.outStream = null;
            this.writer = null;
            this.streamType = UNINITIALIZED;
        }
        
        /// <summary>
        /// The remaining members forward unchanged to the wrapped response.
        /// </summary>
        public virtual string EncodeRedirectURL(string url) {
            return this.xpResponse.EncodeRedirectURL(url);
        }
        
        public virtual string GetCharacterEncoding() {
            return this.xpResponse.GetCharacterEncoding();
        }
        
        public virtual void Redirect(string url) {
            this.xpResponse.Redirect(url);
        }
        
        public virtual void SetDateHeader(string name, long date) {
            this.xpResponse.SetDateHeader(name, date);
        }
        
        public virtual void SetStatus(int sc) {
            this.xpResponse.SetStatus(sc);
        }
        
        public virtual void SetStatus(int sc, string msg) {
            this.xpResponse.SetStatus(sc, msg);
        }
    }
}
