/*
 * Delivers serialized events over the PMB message bus in multicast, unicast or cluster mode.
 * initialize, called from ASEventImpl.setConfig, sets the static routing state: the bus instance,
 * the target address or cluster name, and the cluster timeout. In cluster mode it also registers a
 * listener on the broadcast channel, which records the address of each same-cluster listener with
 * its last broadcast time in CLUSTER_MANAGER. sendEvent serializes the event and sends it either
 * to the fixed address or to a random cluster node that broadcast within the timeout.
 */
using System;
using com.dalrilia.openfoundation;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.factory;
using com.dalrilia.openkernel.pmb;

namespace com.dalrilia.analytics.openusage.impl {
public class EventSender {

	/// <summary>
	/// This is the target inside the event channel name: "*" for multicast, a host or host|port=N
	/// for unicast, and null in cluster mode, where nodes are picked per event.
	/// </summary>
	private static String UNICAST_IP = "localhost";

	private static String CLUSTER_NAME = null;
	private static String CLUSTER_LISTENING_PORT = null;
	/// <summary>
	/// The number of milliseconds a node stays eligible after its last broadcast. The default of
	/// 100000 is 100 seconds.
	/// </summary>
	private static long CLUSTER_TIMEOUT = 100000;
	/// <summary>
	/// Written out rather than built from ASEventImpl.PMB_APPNAME and PMB_GROUP, so changing those
	/// constants does not change this channel.
	/// </summary>
	private static String EVENT_CHANNEL_BEGIN = "//UsageTracking@openusage/";
	private static String BROADCAST_CHANNEL = "";
	private static IOKPmb PMB_APP = null;
        
	public static ClusterNodeManager CLUSTER_MANAGER = new ClusterNodeManager();
	
	public EventSender() {}
	
	/// <summary>
	/// The branch order decides the target. Without unicast the address is "*", even if an IP or
	/// cluster name is set. Next, a missing IP leads to the cluster name or localhost, and an IP
	/// starting with cluster is parsed for cluster settings. Otherwise the IP is used, with the
	/// port if one is given.
	/// </summary>
	public static void initialize(String ip, String port, bool isUnicast, bool consoleLogging, String clusterName, String clusterPort, String clusterTimeout) {
		// The bus instance is created on the first call and kept across later calls.
		if (PMB_APP == null)
            PMB_APP = OKPmbFactory1.getInstance();

        Logger.setConsoleLogging(consoleLogging);
        
        if(!isUnicast) {
            UNICAST_IP = "*";
        } else if (ip == null) {
            if (clusterName != null) {
                CLUSTER_NAME = clusterName;
                if (clusterPort != null) {
                    CLUSTER_LISTENING_PORT = clusterPort;
                }
                if (clusterTimeout != null) {
                    CLUSTER_TIMEOUT = new XPBigInteger(clusterTimeout).LongValue();
                }
                UNICAST_IP = null;
            } else {
                UNICAST_IP = "localhost";
            }
            
        } else if (XPStringUtility.StartsWith(ip, ASEventImpl.CLUSTER_CONFIG_BEGIN)) {
            
            // Check cluster machine name
            int i = XPStringUtility.IndexOf(ip, ASEventImpl.CLUSTER_NAME_PARAM_BEGIN);
            // A parameter counts only at index 7 or later, after the cluster prefix.
            // "cluster|name=web|timeoutPeriod=60000" gives name web and a timeout of 60000 ms.
            if (i >= ASEventImpl.CLUSTER_CONFIG_BEGIN.Length) {
                int j = XPStringUtility.IndexOf(ip, ASEventImpl.CLUSTER_PARAM_DELIMITER, i);
                if (j > i) {
                    CLUSTER_NAME = XPStringUtility.Substring(ip, (i+ASEventImpl.CLUSTER_NAME_PARAM_BEGIN.Length), j);
                }
                else {
                    CLUSTER_NAME = XPStringUtility.Substring(ip, i+ASEventImpl.CLUSTER_NAME_PARAM_BEGIN.Length);
                }
            }
            // Check cluster timeout
            int k = XPStringUtility.IndexOf(ip, ASEventImpl.CLUSTER_TIMEOUT_PARAM_BEGIN);
            if (k >= ASEventImpl.CLUSTER_CONFIG_BEGIN.Length) {
                int l = XPStringUtility.IndexOf(ip, ASEventImpl.CLUSTER_PARAM_DELIMITER, k);
                if (l > k) {
                    String timeout = XPStringUtility.Substring(ip, (k+ASEventImpl.CLUSTER_TIMEOUT_PARAM_BEGIN.Length), l);
                    CLUSTER_TIMEOUT = new XPBigInteger(timeout).LongValue();
                }
                else {
                    String timeout = XPStringUtility.Substring(ip, k+ASEventImpl.CLUSTER_TIMEOUT_PARAM_BEGIN.Length);
                    CLUSTER_TIMEOUT = new XPBigInteger(timeout).LongValue();
                }
            }
            // Check cluster listening port
            int m = XPStringUtility.IndexOf(ip, ASEventImpl.CLUSTER_LISTENPORT_PARAM_BEGIN);
            if (m >= ASEventImpl.CLUSTER_CONFIG_BEGIN.Length) {
                int n = XPStringUtility.IndexOf(ip, ASEventImpl.CLUSTER_PARAM_DELIMITER, m);
                if (n > m) {
                    CLUSTER_LISTENING_PORT = XPStringUtility.Substring(ip, (m+ASEventImpl.CLUSTER_LISTENPORT_PARAM_BEGIN.Length), n);
                }
                else {
                    CLUSTER_LISTENING_PORT = XPStringUtility.Substring(ip, m+ASEventImpl.CLUSTER_LISTENPORT_PARAM_BEGIN.Length);
                }
            }
            UNICAST_IP = null;
            
        } else if (port != null) {
            // For example, host1 with port 9000 gives host1|port=9000.
            UNICAST_IP = ip + ASEventImpl.PMB_PORT_PREFIX + port;
        } else {
            UNICAST_IP = ip;
        }
        
        if (CLUSTER_NAME == null) {
            Logger.log(Logger.INFO, "PMB_MODE : " + (((isUnicast)?"UNICAST":"MULTICAST")));
            Logger.log(Logger.INFO, "UNICAST_IP: " + UNICAST_IP);
        } else {
            Logger.log(Logger.INFO, "CLUSTER_NAME : " + CLUSTER_NAME);
            Logger.log(Logger.INFO, "CLUSTER_TIMEOUT : " + CLUSTER_TIMEOUT);

            BROADCAST_CHANNEL = "//" + ASEventImpl.PMB_APPNAME + ASEventImpl.PMB_APP_GROUP_SEPARATOR + ASEventImpl.PMB_BROADCAST_GROUP + "/*";
            if (CLUSTER_LISTENING_PORT != null) {
                Logger.log(Logger.INFO, "CLUSTER_LISTENING_PORT : " + CLUSTER_LISTENING_PORT);
                BROADCAST_CHANNEL = BROADCAST_CHANNEL + ASEventImpl.PMB_PORT_PREFIX + CLUSTER_LISTENING_PORT + "/";
            } else {
                BROADCAST_CHANNEL += "/";
            }
            
            // From here on, broadcasts fill CLUSTER_MANAGER. Until the first one arrives,
            // sendEvent finds no node and sends nothing.
            PMB_APP.RegisterHandler(BROADCAST_CHANNEL, new ClusterBroadcastListener(), null);
            
            Logger.log(Logger.INFO, "BROADCAST_LISTENER : " + BROADCAST_CHANNEL);

        }
	}
	
	public static void sendEvent(ASEventImpl asEvent) {
		byte[] buffer = asEvent.serialize();
        if (CLUSTER_NAME != null) {

            // A null node means no live listener is known, and the event is dropped without a log
            // entry.
            ClusterNode node = CLUSTER_MANAGER.nextNode();
            if (node != null) {
                String address = node.address;
                // For example, node host1 gives //UsageTracking@openusage/host1/BYTEARR.
                String channel = EVENT_CHANNEL_BEGIN + address + "/" + ASEventImpl.PMB_MSGTYPE;
                PMB_APP.SendTo(channel, buffer);
                Logger.log(Logger.INFO, "==> Event sent to: " + channel);
            }
        } else {
		
            String channel = EVENT_CHANNEL_BEGIN + UNICAST_IP + "/" + ASEventImpl.PMB_MSGTYPE;   
            PMB_APP.SendTo(channel, buffer);
            Logger.log(Logger.INFO, "==> Event sent to: " + channel);
        }
    }
    
    internal static ClusterNode nextClusterNode() {
        return CLUSTER_MANAGER.nextNode();
    }
    
    
    /// <summary>
    /// Keeps known listener nodes keyed by address. onBroadcastReceived and nextNode lock this
    /// instance, so updates from the listener and picks by senders do not interleave.
    /// </summary>
    public class ClusterNodeManager {
    
        private XPHashtable clusterNodes = new XPHashtable();
        private XPRandom random = new XPRandom();
        
        internal ClusterNodeManager() {
            // Seeds the generator with the current time in whole seconds.
            int seed = (int)(XPSystem.GetCurrentTimeMilliSec()/1000);
            random = new XPRandom(seed);
        }
        
        public virtual void onBroadcastReceived(String address) {
            lock (this) {
                long time = XPSystem.GetCurrentTimeMilliSec();
                
                if (clusterNodes.ContainsKey(address)) {
                    ClusterNode node = (ClusterNode) clusterNodes.GetElement(address);
                    node.lastBroadcast = time;
                    if (Logger.isDebugEnabled()) {
                        Logger.log(Logger.DEBUG, "Broadcast received from event listener --> " + address);
                    }
                } else {
                    ClusterNode node = new ClusterNode();
                    node.address = address;
                    node.lastBroadcast = time;
                    clusterNodes.PutElement(address, node);
                    if (Logger.isDebugEnabled()) {
                        Logger.log(Logger.INFO, "Discovered new event listener --> " + address);
                    }
                }
                
               }
        }
        
        /// <summary>
        /// Picks a random node and returns it if it broadcast within CLUSTER_TIMEOUT; otherwise the
        /// stale node is removed and the pick repeats. Each retry shrinks the table, so this ends
        /// with a live node or null. The lock is re-entrant, so the recursive call does not block.
        /// </summary>
        public virtual ClusterNode nextNode() {
            lock (this) {
                String address = getNextNodeAddress();
                if (address != null) {
                    ClusterNode node = (ClusterNode) clusterNodes.GetElement(address);
                    long time = XPSystem.GetCurrentTimeMilliSec();
                    if ((time - node.lastBroadcast) < EventSender.CLUSTER_TIMEOUT) {
                        if (Logger.isDebugEnabled()) {
                            Logger.log(Logger.DEBUG, "Return next node --> " + node.address);
                        }
                        return node;
                    } else {
                        Logger.log(Logger.WARN , "Node has timed out --> " + node.address);
                        clusterNodes.RemoveElement(address);
                        return nextNode();
                    }
                } else {
                    return null;
                }
            }

        }
        
        /// <summary>
        /// Runs inside the lock held by nextNode and returns the r-th node in enumeration order.
        /// With 3 nodes and r = 1, the loop moves from the first node to the second, then stops
        /// because i equals r.
        /// </summary>
        public virtual String getNextNodeAddress() {
            if (clusterNodes.GetSize() == 0) {
                return null;
            }
            else {
            
                int r = getRandom(clusterNodes.GetSize());

                IXPEnumerator e = clusterNodes.GetElements();
                int i=0;
                e.MoveNext();
                ClusterNode eNode = (ClusterNode) e.GetCurrent();
                while(e.MoveNext() && (i != r)) {
                    eNode = (ClusterNode) e.GetCurrent();
                    i++;
                }
                
                return eNode.address;
            }
        }
            
        private int getRandom(int max) {
            // The remainder can be negative, as -7 % 3 = -1, so Abs maps it into 0 to max - 1. max
            // is above zero because getNextNodeAddress returns early on an empty table.
            XPBigInteger intx = new XPBigInteger((random.NextInt()%max) + "");   
            return intx.Abs().IntValue();
        }
    }
    
    public class ClusterNode {
    
        internal String address;
        internal long lastBroadcast;
        
        public ClusterNode() {}
        
    }
    
    private class ClusterBroadcastListener : IOKPmbListener {
        public ClusterBroadcastListener () {
        }
        
        /// <summary>
        /// Parses messages such as "broadcast: cluster=web address=host1". The cluster name is the
        /// text between " cluster=" and " address=", and the address is the rest. Messages without
        /// the broadcast: prefix, or naming another cluster, are not recorded.
        /// </summary>
        public virtual void OnMessageReceived(IOKPmbMessage broadcastMsg, Object param) {
        
            byte[] buffer = broadcastMsg.GetMessage();
            String message = XPEncoding.GetString(buffer, "UTF-8");
            if (message == null || message.Length == 0) {
                return; // Invalid Message
            }
            
            if (XPStringUtility.StartsWith(message, ASEventImpl.BROADCAST_BEGIN)) {
                int i = XPStringUtility.IndexOf(message, ASEventImpl.BROADCAST_CLUSTER_BEGIN);
                if (i >= ASEventImpl.BROADCAST_BEGIN.Length) {
                    int j = XPStringUtility.IndexOf(message, ASEventImpl.BROADCAST_ADDRESS_BEGIN);
                    if (j > i) {
                        String name = XPStringUtility.Substring(message, (i+ASEventImpl.BROADCAST_CLUSTER_BEGIN.Length), j);
                        if (name.Equals(CLUSTER_NAME)) {
                            String address = XPStringUtility.Substring(message, j+ASEventImpl.BROADCAST_ADDRESS_BEGIN.Length);
                            if (address.Length > 0) {
                                CLUSTER_MANAGER.onBroadcastReceived(address);
                            } else {
                                Logger.log(Logger.WARN , "Broadcast Message contains empty hostname: " + address);
                            }
                        } else if (Logger.isDebugEnabled()) {
                            Logger.log(Logger.DEBUG, "Received Cluster Message with an unknown name " + name + ", ignoring...");
                        }
                    } else {
                        Logger.log(Logger.ERROR, "Malformed Cluster Broadcast Message: " + message);
                    }
                } else {
                    Logger.log(Logger.ERROR, "Malformed Cluster Broadcast Message: " + message);
                }
            }
      }
   }
}
}
