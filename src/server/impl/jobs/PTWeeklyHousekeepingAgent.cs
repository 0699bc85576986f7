/*
 * Stores the InternalSession passed to its constructor in a private field; the class defines
 * nothing else beyond what it inherits from PTBase.
 */
using com.dalrilia.openlog;
using com.dalrilia.openkernel.util;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;
using com.dalrilia.openkernel.db;
using com.dalrilia.server.impl.users;
using com.dalrilia.server.impl.admin;
using com.dalrilia.openkernel.log;
namespace com.dalrilia.server.impl.jobs
{
	public class PTWeeklyHousekeepingAgent : PTBase
	{
		private InternalSession m_InternalSession;
		public PTWeeklyHousekeepingAgent(InternalSession session) 
		{
			m_InternalSession = session;
		}
	}
}
