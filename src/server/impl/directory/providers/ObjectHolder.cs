namespace com.dalrilia.server.impl.directory.providers
{
    /// <summary>
    /// Helper class serving to pass objects back and forth
    /// </summary>
    public class ObjectHolder
    {
        /// <summary>
        /// Really do nothing ... just for JavaCodeGeneter not to fail while processing
        /// this java file.
        /// </summary>
        public ObjectHolder()
        {
            
        }
        /// <summary>
        /// Value passed in and out through the holder.
        /// </summary>
        public object value;
    }
}
