/*
 * Wraps a System.Diagnostics.Process and reports its virtual and private memory in bytes. Memory
 * queries work only when the wrapper was built by the parameterless constructor or
 * GetCurrentProcess, which set m_bCurrentProcess; on a wrapper around a supplied process, each
 * query throws XPIllegalStateException.
 */
using System;
using System.Diagnostics;

using  com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.log;


namespace com.dalrilia.uiinfrastructure.util {
	public class XPProcess  {

        private System.Diagnostics.Process process;
        private bool m_bCurrentProcess;

        /// <summary>
        /// Wraps a supplied process; the memory getters will refuse this instance.
        /// </summary>
        public XPProcess( System.Diagnostics.Process process ) {
            try {
                this.process = process;
                m_bCurrentProcess = false;
            }
            catch( Exception e ) {
                // Any failure is rethrown as the XPException returned by XPException.GetInstance.
                throw XPException.GetInstance( e );
            }
        }

        public XPProcess() {
            try {
                this.process = System.Diagnostics.Process.GetCurrentProcess();
                m_bCurrentProcess = true;
            }
            catch(Exception e) {
                throw XPException.GetInstance(e);
            }
        }

        public static XPProcess GetCurrentProcess() {
            return new XPProcess();
        }

        public long GetVirtualMemoryBytes() {
            FailOnNotCurrentProcess("GetVirtualMemoryBytes");
            // Refresh discards the information the Process object has cached, so each call reads
            // current sizes instead of the first snapshot.
            process.Refresh();
            return process.VirtualMemorySize;
        }

        public long GetMemoryBytes() {
            FailOnNotCurrentProcess("GetMemoryBytes");
            process.Refresh();
            return process.PrivateMemorySize;
        }

        private void FailOnNotCurrentProcess(String sFctn) {
            if (!m_bCurrentProcess) {
                throw new XPIllegalStateException("Error calling XPProcess."+sFctn
                    +": you may only call this function on the CURRENT process");
            }
        }
	}
}
