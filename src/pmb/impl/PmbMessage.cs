using System;

namespace com.dalrilia.pmb.impl
{
	
	/// <summary> 
	/// This class implements the IOKPmbMessage interface, wrapping a datagram packet.
	/// A number of utility methods are added, to decompose the packet's data segment
	/// into the appropriate number of PMB name elements, as well as the message body
	/// </summary>
	public class PmbMessage:com.dalrilia.openkernel.pmb.IOKPmbMessage
	{
		private System.String m_SrcName;
		private System.String m_DstName;
		private System.String m_strApplicationName;
		private System.String m_strGroupName;
		private System.String m_strMessageType;
		private byte[] m_arrbyteMessage;
		/// <summary>
		/// Used for received messages, where the sending and receiving machine names are known.
		/// </summary>
		public PmbMessage(System.String strApplicationName, System.String strGroupName, System.String strMessageType, byte[] arrbyteMessageBody, System.String strSrcName, System.String strDstName)
		{
			m_strApplicationName = strApplicationName;
			m_strGroupName = strGroupName;
			m_strMessageType = strMessageType;
			m_arrbyteMessage = arrbyteMessageBody;
			m_SrcName = strSrcName;
			m_DstName = strDstName;
		}
		
		/// <summary> 
		/// <CODE>PmbMessage</CODE> constructor. This constructor creates a new message.
		/// </summary>
		
		public PmbMessage(System.String strApplicationName, System.String strGroupName, System.String strMessageType, byte[] arrbyteMessageBody)
		{
			m_strApplicationName = strApplicationName;
			m_strGroupName = strGroupName;
			m_strMessageType = strMessageType;
			m_arrbyteMessage = arrbyteMessageBody;
			// A message built locally has no source or destination yet, so both getters return
			// null.
			m_SrcName = null;
			m_DstName = null;
		}
		
		/// <summary> 
		/// <CODE>getApplication</CODE> returns a reference to the IOKPmbApplication interface on which this message was received.
		/// </summary>
		public virtual com.dalrilia.openkernel.pmb.IOKPmbApplication GetApplication()
		{
			// Each call builds a new PmbApplication from the stored name, so two calls do not
			// return the same instance.
			com.dalrilia.openkernel.pmb.IOKPmbApplication app = new PmbApplication(m_strApplicationName);
			return app;
		}
		
		/// <summary> 
		/// <CODE>getGroup</CODE> returns a reference to the IOKPmbGroup interface on which this message was received.
		/// </summary>
		public virtual com.dalrilia.openkernel.pmb.IOKPmbGroup GetGroup()
		{
			// The group is tied to a newly built application, not to the one the message arrived
			// on.
			PmbApplication pmbApp = new PmbApplication(m_strApplicationName);
			com.dalrilia.openkernel.pmb.IOKPmbGroup group = new PmbGroup(m_strGroupName, pmbApp);
			return group;
		}
		
		/// <summary> 
		/// <CODE>getMessageType</CODE> returns the string that represent the message type (e.g."CheckIn", "Requestcache").
		/// </summary>
		public virtual System.String GetMessageType()
		{
			return m_strMessageType;
		}
		
		/// <summary> 
		/// <CODE>getMessage</CODE> returns the message body of this PMB message.
		/// </summary>
		/// <returns> a byte array comprising the body of this message.
		/// </returns>
		public virtual byte[] GetMessage()
		{
			return m_arrbyteMessage;
		}

       

        /// <summary> 
        /// <CODE>getDestinationName</CODE> returns a string that is the name of the machine that received this message.
        /// </summary>
        /// <returns> 
        /// a string with the host name of this machine.
        /// </returns>
        public virtual System.String GetDestinationName()
		{
			return m_DstName;
		}
		
		/// <summary> 
		/// <CODE>getSourceName</CODE> returns a string that is the name of the machine that sent this message.
		/// </summary>
		/// <returns> 
		/// a string with the host name of this machine.
		/// </returns>
        public virtual System.String GetSourceName()
		{
			return m_SrcName;
		}
	}
}
