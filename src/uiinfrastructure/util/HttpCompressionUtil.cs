/*
 * Decides once, in the constructor, how a response is compressed from its Accept-Encoding header:
 * gzip when gzip or x-gzip is accepted, else deflate, else none, with items whose q is zero or
 * below treated as refused. Afterwards the choice can only drop to none, through SetContentType
 * for image, audio and video types or through DisableCompression, and the Is… checks all read that
 * one field.
 */
using System;

namespace com.dalrilia.uiinfrastructure.util {
    /// <summary>
    /// Compression decision for one response, made from the request's Accept-Encoding header:
    /// gzip when the client takes it, else deflate, else none. Images, audio and video are sent
    /// plain.
    /// </summary>
    public class HttpCompressionUtil : IHttpCompressionUtil {

        public const int COMPRESSION_NONE = 0;

        public const int COMPRESSION_DEFLATE = 1;

        public const int COMPRESSION_DEFLATE_WRAPPED = 2;

        public const int COMPRESSION_GZIP = 3;

        // Output up to this size is buffered, and sent plain if the page ends within it.
        public const int MIN_COMPRESSION_BYTES = 512;

        public const int COMPRESSION_LEVEL = 6;

        private int compressionType = COMPRESSION_NONE;

        public HttpCompressionUtil(string acceptEncoding) {
            bool gzip = false;
            bool deflate = false;
            if (acceptEncoding != null) {
                // Items are split on commas and then on semicolons, so "GZip; q=0.5" gives the
                // name gzip with one parameter; the order of items in the header has no effect.
                foreach (string item in acceptEncoding.Split(',')) {
                    string[] parts = item.Split(';');
                    string name = parts[0].Trim().ToLower();
                    if (IsRefused(parts)) {
                        continue;
                    }
                    if (name == "gzip" || name == "x-gzip") {
                        gzip = true;
                    }
                    else if (name == "deflate") {
                        deflate = true;
                    }
                }
            }
            // Gzip wins whenever it is accepted, whatever the q values: "deflate;q=1, gzip;q=0.1"
            // still gives gzip.
            if (gzip) {
                compressionType = COMPRESSION_GZIP;
            }
            else if (deflate) {
                compressionType = COMPRESSION_DEFLATE;
            }
        }

        // "gzip;q=0" names an encoding the client refuses.
        private static bool IsRefused(string[] parts) {
            // The first q parameter that parses decides; one that does not parse, as in
            // "gzip;q=x", is passed over, and with no usable q the item is accepted.
            for (int i = 1; i < parts.Length; i++) {
                string p = parts[i].Trim();
                double q;
                if (p.StartsWith("q=") && double.TryParse(p.Substring(2), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out q)) {
                    return q <= 0;
                }
            }
            return false;
        }

        public virtual int GetCompressionType() {
            return compressionType;
        }

        public virtual void SetContentType(string contentType) {
            // contentType must not be null, as Trim is called on it; matching is case-insensitive,
            // and any other type leaves the choice as it is, never turning compression on.
            string type = contentType.Trim().ToLower();
            if (type.StartsWith("image/") || type.StartsWith("audio/") || type.StartsWith("video/")) {
                DisableCompression();
            }
        }

        public virtual void DisableCompression() {
            compressionType = COMPRESSION_NONE;
        }

        public virtual bool IsCompressionDisabled() {
            return compressionType == COMPRESSION_NONE;
        }

        public virtual bool IsCompressionDeflate() {
            return compressionType == COMPRESSION_DEFLATE;
        }

        public virtual bool IsCompressionDeflateWrapped() {
            return compressionType == COMPRESSION_DEFLATE_WRAPPED;
        }

        public virtual bool IsCompressionGZIP() {
            return compressionType == COMPRESSION_GZIP;
        }

        public virtual int GetMinCompressionBytes() {
            return MIN_COMPRESSION_BYTES;
        }

        public virtual int GetCompressionLevel() {
            return COMPRESSION_LEVEL;
        }
    }
}
