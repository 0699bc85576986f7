namespace com.dalrilia.pmb.impl {
    using System;
    using com.dalrilia.openfoundation.util;
    using com.dalrilia.openkernel.pmb;

    public class PmbApplication : IOKPmbApplication {
       
        public PmbApplication(string strApplicationName) {
            if (strApplicationName == null)
                strApplicationName = "";
            m_strApplication = strApplicationName;
        }

        private PmbApplication() {}
        public virtual string GetApplicationName() {
            return m_strApplication;
        }
        public virtual IOKPmbGroup Join(string strGroupName) {
            
            string channelName = Channel.ReceiverChannel(m_strApplication, strGroupName);
            bool success = PMB.AddName(channelName);
            if (!success)
                return null;
            
            // If we successfully joined and we have a naming service, publish our name.
            this.PublishName(channelName);
            
            IOKPmbGroup group = new PmbGroup(strGroupName, this);
            return group;
        }
        public virtual IOKPmbGroup Join(string strGroupName, string strAddress) {
            
            string channelName = Channel.ReceiverChannel(m_strApplication, strGroupName, strAddress, null);
            bool success = PMB.AddName(channelName);
            if (!success)
                return null;
            
            // If we successfully joined and we have a naming service, publish our name.
            this.PublishName(channelName);
            
            IOKPmbGroup group = new PmbGroup(strGroupName, this);
            return group;
        }
        public virtual void Leave(string strGroupName) {
            string channelName = Channel.ReceiverChannel(m_strApplication, strGroupName);
            PMB.RemoveName(channelName);
        }
        public virtual void RegisterHandler(string strGroupName, string strMessageType, IOKPmbMessageListener handler) {
            if (!ms_fListening) {
                ms_receiverThread.Start();
                ms_fListening = true;
            }
            HandlerMap.RegisterHandler(m_strApplication, strGroupName, strMessageType, handler);
        }
        public virtual void Send(string strGroupName, string strMessageType, byte[] arrbyteMessage) {
            Channel c = new Channel(m_strApplication, strGroupName, "*", strMessageType);
            pmb_message m = new pmb_message(arrbyteMessage, "", c.GetChannelName());
            PMB.Commit(m);
        }
        public virtual void SendToMachine(string strGroupName, string strMachineName, string strMessageType, byte[] arrbyteMessage) {
            Channel c = new Channel(m_strApplication, strGroupName, strMachineName, strMessageType);
            pmb_message m = new pmb_message(arrbyteMessage, "", c.GetChannelName());
            PMB.Commit(m);
        }
        
        //
        // override Object.Equals().
        //
        // Equality means the same application name; a plain string holding
        // that name also compares equal.
        //
        public override bool Equals(System.Object obj) {
            if (obj is PmbApplication) {
                PmbApplication that = (PmbApplication) obj;
                return m_strApplication.Equals(that.m_strApplication);	// equality means same name
            } else if (obj is String) {
                String s = (String) obj;
                return m_strApplication.Equals(s);	// equality means same name
            } else
                return false;
        }
        //
        // for ToString, return name, for the sake of convenience
        //
        public override string ToString() {
            return GetApplicationName();
        }
        //
        // GetHashCode, just return ToString().hashCode
        //
        public override int GetHashCode() {
            return GetApplicationName().GetHashCode();
        }

        //
        // Retrieves a service object for the naming service.
        //
        public virtual IOKPmbNaming GetNamingService() {
            // naming is not available when running in .NET
            if (XPSystem.IsRunningInDotNet())
                return null;
            try {
                if (m_NamingSvc != null)
                {
                    return m_NamingSvc;
                }
                m_NamingSvc = new PmbNaming();
            }
            catch (Exception) {
                // naming could not start: no names are published
            }
            return m_NamingSvc;
        }
        /**
* Publish the given publish name to the naming service (if one is configured).
*/
        private void PublishName(string publishName) {
            IOKPmbNaming naming = GetNamingService();
            if (naming != null)
                naming.PublishName(publishName);
        }

        private string m_strApplication;
        //
        // static variables & functions
        //
        static PmbApplication()
        {
            m_NamingSvc = null;
            ms_receiverThread = new ReceiverThread();
            ms_fListening = false;
        }
        private static ReceiverThread ms_receiverThread;
        private static bool ms_fListening;
        private static PmbNaming m_NamingSvc;

    }
}
