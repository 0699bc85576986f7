/*
 * Declares the settings a compression stream reads: which encoding is selected, whether
 * compression is disabled, a minimum byte count and a compression level.
 */
namespace com.dalrilia.uiinfrastructure.util {
    public interface IHttpCompressionUtil {
        
        int GetCompressionType();

        void SetContentType(string contentType);

        void DisableCompression();

        bool IsCompressionDisabled();

        bool IsCompressionDeflate();

        bool IsCompressionDeflateWrapped();

        bool IsCompressionGZIP();

        int GetMinCompressionBytes();

        int GetCompressionLevel();
    }
}
