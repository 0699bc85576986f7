/*
 * Supplies a no-op IPTProfiler: the shared Block instance reports profiling as off, and Begin and
 * End ignore their block names.
 */
namespace com.dalrilia.server.impl.directory.utils
{
    public class PTProfiler : IPTProfiler
    {
        private PTProfiler()
        { }

        public static IPTProfiler Block = new PTProfiler();
        #region IPTProfiler Members

        public virtual bool IsProfiling()
        {
           return false;
        }

        public virtual void Begin(string blockname)
        {
           
        }

        public virtual void End(string blockname)
        {

        }

        #endregion
    }
}
