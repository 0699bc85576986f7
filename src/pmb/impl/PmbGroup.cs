using System;

namespace com.dalrilia.pmb.impl
{
	
	/// <summary> 
	/// PmbGroup is a class which implements the IOKPmbGroup interface. It is a wrapper for an multicast socket and
	/// and multicast address combination, and is used to send messages to a subset of the machines in a PMB instance.
	/// 
	/// This class uses a PmbApplication, which is setup as a singleton able to access the sockets.
	/// </summary>
	public class PmbGroup:com.dalrilia.openkernel.pmb.IOKPmbGroup
	{
		private PmbApplication m_pmbApplication;
		private System.String m_strGroup;
		
		public PmbGroup(System.String strGroupName, PmbApplication app)
		{
			// A null name is stored as the empty string, so GetGroupName, Equals and GetHashCode
			// never see null.
			if ((System.Object) strGroupName == null)
			{
				strGroupName = "";
			}
			m_pmbApplication = app;
			m_strGroup = strGroupName;
		}
		
		/// <summary>
		/// Kept private so every group is built with a name and an application; a group made here
		/// would have a null name and fail in Equals and GetHashCode.
		/// </summary>
		private PmbGroup()
		{
		}
		
		/// <summary> 
		/// <CODE>getGroupName</CODE> returns the group name
		/// </summary>
		public virtual System.String GetGroupName()
		{
			return m_strGroup;
		}
		
		/// <summary> 
		/// <CODE>leave</CODE> leaves this group through its application.
		/// </summary>
		public virtual void Leave()
		{
            m_pmbApplication.Leave(m_strGroup);
		}
		
		/// <summary> 
		/// <CODE>registerHandler</CODE> registers an event handler for a particular message type for this Pmb group.
		/// </summary>
		public virtual void RegisterHandler(System.String strMessageType, com.dalrilia.openkernel.pmb.IOKPmbMessageListener handler)
		{
            m_pmbApplication.RegisterHandler(m_strGroup, strMessageType, handler);
		}
		
		/// <summary> 
		/// <CODE>send</CODE> send a message to the specified group.
		/// </summary>
		public virtual void Send(System.String strMessageType, byte[] arrbyteMessage)
		{
            m_pmbApplication.Send(m_strGroup, strMessageType, arrbyteMessage);
		}
		
		/// <summary> 
		/// <CODE>sendToMachine</CODE> send a message to the specified machine within the specified group.
		/// </summary>
		public virtual void SendToMachine(System.String strMachineName, System.String strMessageType, byte[] arrbyteMessage)
		{
            m_pmbApplication.SendToMachine(m_strGroup, strMachineName, strMessageType, arrbyteMessage);
		}
		
		/// <summary> 
		/// <CODE>equals</CODE> compares the key of this PmbGroup to the other instance.
		/// </summary>
		/// <seealso cref="GetHashCode">
		/// 
		/// </seealso>
		public override bool Equals(System.Object obj)
		{
			// A group compares equal to another group, or to a plain string, with the same name.
			// String.Equals does not return the reverse result, so mixing both kinds of key in one
			// collection gives lookups that depend on which side is asked.
			if (obj is PmbGroup)
			{
				PmbGroup other = (PmbGroup) obj;
				return m_strGroup.Equals(other.m_strGroup);
			}
			else if (obj is System.String)
			{
				System.String otherString = (System.String) obj;
				return m_strGroup.Equals(otherString);
			}
			return false;
		}
		
		/// <summary> 
		/// <CODE>toString</CODE> returns the name of the current group.
		/// </summary>
		public override System.String ToString()
		{
			return GetGroupName();
		}

		/// <summary> 
		/// <CODE>hashCode</CODE> returns the hashcode of the key, which is the
		/// name of the group.
		/// </summary>
		public override int GetHashCode()
		{
			// Hashes the name alone so that it stays consistent with Equals.
			return GetGroupName().GetHashCode();
		}
	}
}
