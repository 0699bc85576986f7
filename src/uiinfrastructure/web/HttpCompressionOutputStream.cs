/*
 * Collects response bytes in a memory buffer until a write would overflow it or a flush forces a
 * decision, then commits once to an output picked from IHttpCompressionUtil: a deflate or gzip
 * stream over the response, or the response stream itself. Before commit, writes go to the buffer;
 * after it, they go to chosenOutput. On commit, the Content-Encoding and Vary headers are added
 * when compression is on, and the buffered bytes are replayed. Flush sends small bodies
 * uncompressed, Close finishes the compressor or writes the raw buffer, and reset clears the
 * response so the choice is made again.
 */
using com.dalrilia.uiinfrastructure.util;
using System;
using System.IO;
using System.IO.Compression;
using System.Web;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;

namespace com.dalrilia.uiinfrastructure.web {
    
    
    public class HttpCompressionOutputStream : Stream {
        
        /// <summary>
        /// Flush compresses only when more than this many bytes are buffered; with 1 to 64 buffered
        /// bytes it disables compression before committing.
        /// </summary>
        private const int flushThreshold = 64;
        
        public const string GZIP_STR = "gzip";
        
        public const string DEFLATE_STR = "deflate";
        
        private static OpenLogger log = OpenLogService.GetLogger(OpenLogService.GetComponent("UI_Infrastructure"), "com.dalrilia.uiinfrastructure.web.HttpCompressionOutputStream");
        
        private IHttpCompressionUtil compressionUtil;
        
        /// <summary>
        /// Static, so every instance shares it. Field initializers run before the constructor body,
        /// so a new instance's buffer is sized by the value left from earlier; the value the
        /// constructor stores sizes buffers created later, including those made by reset.
        /// </summary>
        private static int bufferSize = 512;
        
        private MemoryStream uncompressedBuffer = new MemoryStream(bufferSize);
        
        /// <summary>
        /// Null until compressionCommit runs; after that it is the compressor or the response
        /// stream that receives every later write.
        /// </summary>
        private Stream chosenOutput = null;
        
        private bool stream_closed = false;
        
        private HttpResponse response = null;
        
        /// <summary>
        /// compressionCommit reads this again from the response before wrapping it.
        /// </summary>
        private Stream byteOutput = null;
        
        /// <summary>
        /// False while bytes collect in uncompressedBuffer and true once compressionCommit has
        /// picked chosenOutput; reset sets it back to false.
        /// </summary>
        private bool bufferCommitted = false;
        
        public HttpCompressionOutputStream(HttpResponse response, IHttpCompressionUtil compressionUtil) {
            this.response = response;
            this.byteOutput = response.OutputStream;
            this.stream_closed = false;
            this.bufferCommitted = false;
            this.compressionUtil = compressionUtil;
            bufferSize = compressionUtil.GetMinCompressionBytes();
        }
        
        /// <summary>
        /// Only the first call acts. Closing a gzip or deflate stream writes its final block and
        /// trailer, so a compressed body is complete only after this. Any exception is ignored, and
        /// the stream is still marked closed.
        /// </summary>
        public override void Close() {
            if (stream_closed) {
                return;
            }
            try {
                // Never committed: the buffered bytes go out raw, with no encoding headers, and
                // the response stream itself is closed.
                if (false == bufferCommitted) {
                    byte[] temp = this.uncompressedBuffer.ToArray();
                    this.byteOutput.Write(temp, 0, Buffer.ByteLength(temp));
                    this.uncompressedBuffer = null;
                    this.byteOutput.Flush();
                    this.byteOutput.Close();
                }
                else {
                    // The plain deflate and gzip streams were built with leaveOpen true, so
                    // closing them leaves the response stream open; the wrapped deflate stream and
                    // the uncompressed case close it.
                    this.chosenOutput.Flush();
                    this.chosenOutput.Close();
                }
            }
            catch (Exception) {
            }
            stream_closed = true;
        }
        
        public override void Flush() {
            if (stream_closed) {
                return;
            }
            if (bufferCommitted) {
                chosenOutput.Flush();
            }
            else {
                // Example: with 100 buffered bytes, 100 > 64, so the current setting is committed,
                // and the recursive call, now committed, only flushes chosenOutput.
                if ((uncompressedBuffer.Position > flushThreshold)) {
                    compressionCommit();
                    this.Flush();
                }
                else {
                    if ((uncompressedBuffer.Position == 0)) {
                        return;
                    }
                    // Example: with 40 buffered bytes, compression is disabled in compressionUtil
                    // first, and compressionCommit then reads that setting when it picks the
                    // output.
                    compressionUtil.DisableCompression();
                    compressionCommit();
                    chosenOutput.Flush();
                }
            }
        }
        
        /// <summary>
        /// Clears the response and lets the next write decide compression again. The buffer is
        /// truncated to empty, so ToArray returns only bytes written after the reset.
        /// </summary>
        public virtual void reset() {
            response.ClearContent();
            response.ClearHeaders();
            // After a commit or a Close the buffer is null, so a new one is made at the current
            // static bufferSize.
            if ((uncompressedBuffer != null)) {
                uncompressedBuffer.SetLength(0);
            }
            else {
                uncompressedBuffer = new MemoryStream(bufferSize);
            }
            // The old output is dropped without being closed; the next overflow, flush or Close
            // decides the output again.
            if (bufferCommitted) {
                chosenOutput = null;
                bufferCommitted = false;
            }
        }
        
        /// <summary>
        /// Checks the options in a fixed order (deflate, wrapped deflate, gzip, otherwise none),
        /// and the first true one wins. The last constructor argument is leaveOpen. The committed
        /// flag is set before the headers and the buffered bytes are written, and the buffer is
        /// released after, so every later write bypasses buffering.
        /// </summary>
        private void compressionCommit() {
            try {
                this.byteOutput = response.OutputStream;
                string encodingHeader;
                if (this.compressionUtil.IsCompressionDeflate()) {
                    log.Debug("HttpCompressionOutputStream::compressionCommit Using Deflater Output Stream to compress content.");
                    this.chosenOutput = new DeflateStream(this.byteOutput, CompressionMode.Compress, true);
                }
                else {
                    if (this.compressionUtil.IsCompressionDeflateWrapped()) {
                        log.Debug("HttpCompressionOutputStream::compressionCommit Using Wrapped Deflater Output Stream to compress content.");
                        this.chosenOutput = new DeflateStream(this.byteOutput, CompressionMode.Compress, false);
                    }
                    else {
                        if (this.compressionUtil.IsCompressionGZIP()) {
                            log.Debug("HttpCompressionOutputStream::compressionCommit Using GZip Output Stream to compress content.");
                            this.chosenOutput = new GZipStream(this.byteOutput, CompressionMode.Compress, true);
                        }
                        else {
                            log.Debug("HttpCompressionOutputStream::compressionCommit No compression will be used.");
                            this.chosenOutput = this.byteOutput;
                        }
                    }
                }
                this.bufferCommitted = true;
                // The header is gzip only when gzip is selected; any other enabled choice is
                // labelled deflate. Vary tells caches that the body depends on the request's
                // Accept-Encoding.
                if ((this.compressionUtil.IsCompressionDisabled() == false)) {
                    if (this.compressionUtil.IsCompressionGZIP()) {
                        encodingHeader = GZIP_STR;
                    }
                    else {
                        encodingHeader = DEFLATE_STR;
                    }
                    this.response.AddHeader("Content-Encoding", encodingHeader);
                    this.response.AddHeader("Vary", "Accept-Encoding");
                }
                byte[] temp = this.uncompressedBuffer.ToArray();
                if ((Buffer.ByteLength(temp) > 0)) {
                    this.chosenOutput.Write(temp, 0, Buffer.ByteLength(temp));
                }
                this.uncompressedBuffer = null;
            }
            catch (System.IO.IOException e) {
                // IOExceptions go back to the caller, but bufferCommitted is already true, so the
                // commit is not attempted again.
                throw e;
            }
        }
        
        public override void Write(byte[] b, int offset, int length) {
            if (stream_closed) {
                throw new IOException("OutputStream is already closed, cannot write.");
            }
            if (!this.bufferCommitted) {
                // Commits when the free capacity can't hold the whole write. Example: capacity
                // 512, position 500, length 20 gives 12 < 20, so it commits, and the recursive
                // call goes straight to chosenOutput. Writes therefore keep the buffer within its
                // first capacity.
                if (((uncompressedBuffer.Capacity - uncompressedBuffer.Position) < length)) {
                    log.Debug("HttpCompressionOutputStream::write Buffer capacity is {0}, buffer position is {1}, and length is {2}.", ((long)(uncompressedBuffer.Capacity)), uncompressedBuffer.Position, ((long)(length)));
                    compressionCommit();
                    Write(b, offset, length);
                    return;
                }
                else {
                    log.Debug("HttpCompressionOutputStream::write Writing to uncompressed buffer {0} number of bytes with offset {1}.", ((long)(length)), ((long)(offset)));
                    uncompressedBuffer.Write(b, offset, length);
                    return;
                }
            }
            else {
                log.Debug("HttpCompressionOutputStream::write Writing {0} number of bytes with offset {1}.", ((long)(length)), ((long)(offset)));
                chosenOutput.Write(b, offset, length);
            }
        }
        
        /// <summary>
        /// Not an override; the byte override below forwards here. Only the low 8 bits are kept, so
        /// 300 is written as 44. If the buffer is full, it commits first, and the recursive call
        /// writes to chosenOutput.
        /// </summary>
        public void WriteByte(int b) {
            if (stream_closed) {
                throw new IOException("OutputStream is already closed, cannot write.");
            }
            if (bufferCommitted == false) {
                if ((uncompressedBuffer.Capacity < (uncompressedBuffer.Position + 1))) {
                    compressionCommit();
                    WriteByte(((int)((byte)(b))));
                }
                else {
                    uncompressedBuffer.WriteByte(((byte)(b)));
                }
            }
            else {
                chosenOutput.WriteByte(((byte)(b)));
            }
        }
        
        public override void WriteByte(byte b) {
            WriteByte((int)b);
        }
        
        public virtual bool closed() {
            return this.stream_closed;
        }
        
        /// <summary>
        /// These Stream members forward to the buffer before commit and to chosenOutput after it.
        /// Gzip and deflate streams report no read or seek support and throw NotSupportedException
        /// for Length, Position, Seek and SetLength.
        /// </summary>
        public override bool CanRead {
            get {
                if ((null == chosenOutput)) {
                    return uncompressedBuffer.CanRead;
                }
                else {
                    return chosenOutput.CanRead;
                }
            }
        }
        
        public override bool CanSeek {
            get {
                if ((null == chosenOutput)) {
                    return uncompressedBuffer.CanSeek;
                }
                else {
                    return chosenOutput.CanSeek;
                }
            }
        }
        
        public override bool CanWrite {
            get {
                if ((null == chosenOutput)) {
                    return uncompressedBuffer.CanWrite;
                }
                else {
                    return chosenOutput.CanWrite;
                }
            }
        }
        
        public override long Length {
            get {
                if ((null == chosenOutput)) {
                    return uncompressedBuffer.Length;
                }
                else {
                    return chosenOutput.Length;
                }
            }
        }
        
        public override long Position {
            get {
                if ((null == chosenOutput)) {
                    return uncompressedBuffer.Position;
                }
                else {
                    return chosenOutput.Position;
                }
            }
            set {
                if ((null == chosenOutput)) {
                    uncompressedBuffer.Position = value;
                }
                else {
                    chosenOutput.Position = value;
                }
            }
        }
        
        /// <summary>
        /// Before commit this reads from the buffer's current position, which sits at the end after
        /// writes, so it returns 0 unless Position or Seek moved it back.
        /// </summary>
        public override int Read(byte[] b, int offset, int length) {
            if ((null == chosenOutput)) {
                return uncompressedBuffer.Read(b, offset, length);
            }
            else {
                return chosenOutput.Read(b, offset, length);
            }
        }
        
        public override long Seek(long offset, SeekOrigin loc) {
            if ((null == chosenOutput)) {
                return uncompressedBuffer.Seek(offset, loc);
            }
            else {
                return chosenOutput.Seek(offset, loc);
            }
        }
        
        public override void SetLength(long value) {
            if ((null == chosenOutput)) {
                uncompressedBuffer.SetLength(value);
            }
            else {
                chosenOutput.SetLength(value);
            }
        }
    }
}
