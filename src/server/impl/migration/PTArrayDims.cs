/*
 * Stores a dimension count, row count and column count fixed at construction, and returns each
 * through a virtual getter that a subclass may override.
 */
namespace com.dalrilia.server.impl.migration
{
    internal class PTArrayDims
    {
        /// <summary>
        /// The -1 initial values are always overwritten, because the only constructor assigns all
        /// three fields without checking them.
        /// </summary>
        private int m_nDims   = -1;
        private int m_nRows   = -1;
        private int m_nColumns   = -1;
        
        public PTArrayDims(int nDims, int nRows, int nColumns)
        {
            m_nDims   = nDims;
            m_nRows   = nRows;
            m_nColumns   = nColumns;
        }
        
        public virtual int GetDims()
        {
            return m_nDims;
        }
        
        public virtual int GetNumRows()
        {
            return m_nRows;
        }
        
        public virtual int GetNumColumns()
        {
            return m_nColumns;
        }

    }
}
