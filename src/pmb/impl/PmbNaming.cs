using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.pmb.impl
{
	#region Naming class

	/// <summary> 
	/// PmbNaming This class keeps track of names of machines in a DCP
	/// cluster. It is designed to be a singleton class
	/// and it has a thread that periodically checks if
	/// the PmbIPAdress instances are visible to this JVM.
	/// </summary>
	public class PmbNaming : com.dalrilia.openkernel.pmb.IOKPmbNaming
	{
		/// <summary>
		/// Each of these four names is a reserved naming channel; PublishName ignores them so that
		/// they are never advertised as ordinary names.
		/// </summary>
		public static System.String m_PublishName = "//NS@N&D/*|port=31319/NAME_VISIBLE";// multicast group
		// addr and port
		// to
		// publish
		// seen
		// names
		public static System.String m_RevokeName = "//NS@N&D/*|port=31319/NAME_REVOKED"; // multicast group
		// addr and port
		// to tell
		// others
		// that names
		// are removed
		public static System.String m_CheckName = "//NS@N&D/*|port=31319/NAME_CHECK"; // multicast group
		// addr and port
		// to tell
		// others
		// that a name
		// is requested
		public static System.String m_RequestNames = "//NS@N&D/*|port=31319/NAME_RQ"; // multicast group
		// addr and
		// port
		// to tell
		// others
		// that name
		// is requested
		private static XPThread ms_workerThread; // thread to occasionally check if the timers
		// have expired.

		private static XPHashtable m_vSeenNames = new XPHashtable(); // the names that this process
		// is aware of
		private static XPArrayList m_vRegNames = new XPArrayList(); // the names this process
		// wants to publish
		public static OKPmb m_Pmb;
		public static bool m_fInitialized = false;
		private static bool m_fSeenNames = false;

		/// <summary>
		/// Only the first instance starts the worker thread; m_fInitialized is checked under the
		/// m_vSeenNames lock so that concurrent constructors start it only once.
		/// </summary>
		internal PmbNaming()
		{
			lock (m_vSeenNames)
			{
				if (!m_fInitialized)
				{
					m_fInitialized = true;
					ms_workerThread = new XPThread(new WorkerThread(this));
					ms_workerThread.SetName("PMB Naming worker");
					ms_workerThread.SetBackground(true);
					ms_workerThread.Start();
				}
			}
		}

		/// <summary> 
		/// <CODE>getVisibleNames</CODE> returns the names that are
		/// mapped onto the local cluster network
		/// </summary>
		public virtual System.String[] GetVisibleNames(System.String strFilter)
		{
			XPArrayList vTempList = new XPArrayList();
			int iCount;
			lock (m_vSeenNames)
			{
				// This runs only on the first call. It registers the handlers, asks peers for
				// their names and waits 500 ms for replies, letting go of the lock meanwhile so
				// that the handlers can record them. Later calls return straight from the table.
				if (!m_fSeenNames)
				{
					
					// The worker creates m_Pmb after 500 ms. This waits up to 100 × 100 ms = 10 s;
					// if m_Pmb is still null after that, the next line throws
					// NullReferenceException.
					for (int iTemp = 0;(iTemp < 100) && (m_Pmb == null); iTemp++)
					{
						XPThread.Sleep(100);
						// Sleep a little bit waiting for the PMB to initialize
						// we should never get here because the NameRegister class
						// comes up after the PMB.
					}
					m_Pmb.RegisterHandler(m_PublishName, new NamingHandler(this), "NAME_VISIBLE");
					m_Pmb.RegisterHandler(m_RevokeName, new NamingHandler(this), "NAME_REVOKED");
					m_Pmb.RegisterHandler(m_CheckName, new NamingHandler(this), "NAME_CHECK");
					m_Pmb.RegisterHandler(m_RequestNames, new NamingHandler(this), "NAME_RQ");
					m_Pmb.SendTo(m_RequestNames, XPEncoding.GetBytes("Requesting Naming Data for a new PMB instance..", "UTF-8"));
					m_fSeenNames = true;
					// Wait a little bit for responses to the name request; a call that comes
					// meanwhile returns what has been seen so far.
					System.Threading.Monitor.Wait(m_vSeenNames, 500);
				}
				
				// Iterate through all the keys of names that we have seen
				// and add them to the temp array list
				IXPEnumerator ie = m_vSeenNames.GetKeys();
				while (ie.MoveNext() )  {
						vTempList.Add(ie.GetCurrent());
				}
			}
			// find out how many names were seen and create a String
			// array to hold all of them.
			iCount = vTempList.GetSize();
			System.String[] arrstrRet = new System.String[iCount];
			for (int iTemp2 = 0; iTemp2 < iCount; iTemp2++)
			{
				arrstrRet[iTemp2] = (System.String) vTempList.GetElement(iTemp2);
			}
			
			// return all names to the rest of the process that
			// called this method
			return arrstrRet;
		}

		/// <summary> 
		/// <CODE>publishName</CODE> takes a name and registers it to be announced
		/// to the network of machines that form a dcp cluster.
		/// </summary>
		public virtual bool PublishName(System.String s)
		{
			lock (m_vRegNames)
			{
				// Names equal to one of the reserved channel names are silently skipped, yet the
				// method still returns true.
				if (!m_PublishName.Equals(s) && !m_RevokeName.Equals(s) && !m_CheckName.Equals(s) && !m_RequestNames.Equals(s))
				{
					// A TTL of -1 is kept when namesignature rejects the string.
					int ttl = - 1;
					try
					{
						namesignature signature = new namesignature(s);
						ttl = signature.m_TTL;
					}
					catch (System.Exception e)
					{
						e.ToString();
					}
					// The current time is given as the expiry, so the next Maintain pass
					// advertises the name. Calling this twice adds the name twice.
					m_vRegNames.Add(new Tuple(XPEncoding.GetBytes(s, "UTF-8"), new XPDateTime(), ttl));
				}
			}
			return true;
		}

		/// <summary> 
		/// <CODE>recallName</CODE> marks a published name for removal and
		/// announces its revocation to the network.
		/// </summary>
		public virtual bool RecallName(System.String s)
		{
			byte[] s_byte = XPEncoding.GetBytes(s, "UTF-8");
			lock (m_vRegNames)
			{
				IXPEnumerator ie = m_vRegNames.GetEnumerator();
				while (ie.MoveNext())
				{
					Tuple t = (Tuple) ie.GetCurrent();
					if (XPEncoding.GetString(t.m_Str, "UTF-8").Equals(s))
					{
						t.m_Remove = true;
						XPDateTime d = new XPDateTime();
						// The entry stays for one more advertisement period so that Maintain sends
						// the revocation a second time before removing it.
						t.m_TimeExp = new XPDateTime(d.GetTimeInMilliSeconds() + Tuple.ADVERTISEMENT_PERIOD_MS);
						if (m_Pmb != null)
						{
							m_Pmb.SendTo(m_RevokeName, t.m_Str, t.m_ttl);
						}
						return true;
					}
				}
			}
			return false;
		}

		public virtual void AddNameSeen(System.String s)
		{
			lock (m_vSeenNames)
			{
				m_vSeenNames.PutElement(s as System.Object, new XPDateTime() as System.Object);
			}
		}
		
		public virtual void RemoveName(System.String s)
		{
			lock (m_vSeenNames)
			{
				if (m_vSeenNames.ContainsKey(s as System.Object))
					m_vSeenNames.RemoveElement(s as System.Object);
			}
		}
		
		public virtual void GetNames(System.String s)
		{
			lock (m_vRegNames)
			{
				IXPEnumerator ie = m_vRegNames.GetEnumerator();
				while (ie.MoveNext())
				{
					Tuple t = (Tuple) ie.GetCurrent();
					// Once Maintain next raises the pass count (and the slowdown, below the cap),
					// the pass count equals the slowdown, so the name is announced at that pass.
					if (t.m_ExpSlowdown < Tuple.MAX_SLOWDOWN)
						t.m_PassCount = t.m_ExpSlowdown;
					else
						t.m_PassCount = t.m_ExpSlowdown - 1L;
				}
			}
		}

		public virtual void CheckName(System.String b_s)
		{
			lock (m_vRegNames)
			{
				IXPEnumerator ie = m_vRegNames.GetEnumerator();
				System.String s = "";
				while (ie.MoveNext())
				{
					Tuple t = (Tuple) ie.GetCurrent();
					s = XPEncoding.GetString(t.m_Str, "UTF-8");
					if (s.Equals(b_s))
					{
						if (t.m_ExpSlowdown < Tuple.MAX_SLOWDOWN)
							t.m_PassCount = t.m_ExpSlowdown;
						else
							t.m_PassCount = t.m_ExpSlowdown - 1L;
					}
				}
			}
		}

		public virtual void Maintain()
		{
			XPDateTime d = new XPDateTime();
			long now = d.GetTimeInMilliSeconds();
			XPArrayList vTempList = new XPArrayList();
			IXPEnumerator ie;
			Tuple t;

			lock (m_vRegNames)
			{
				ie = m_vRegNames.GetEnumerator();
				while (ie.MoveNext())
				{
					t = (Tuple) ie.GetCurrent();
					// Only entries whose expiry time has passed are handled; the rest wait for a
					// later pass.
					if (t.m_TimeExp.GetTimeInMilliSeconds() < now)
					{
						if (t.m_Remove)
						{
							vTempList.Add(t);
							m_Pmb.SendTo(m_RevokeName, t.m_Str, t.m_ttl);

						}
						else
						{
							t.m_TimeExp = new XPDateTime(now + Tuple.ADVERTISEMENT_PERIOD_MS);
							t.m_PassCount++;
							if (t.m_ExpSlowdown < Tuple.MAX_SLOWDOWN)
								t.m_ExpSlowdown++;
							// The announcement interval backs off. With a slowdown of k, the name
							// is sent only when the pass count is a multiple of k, capped at
							// MAX_SLOWDOWN (32 by default). This gives about one send per 32
							// periods, which at 5000 ms is every 160 s.
							if (t.m_PassCount % t.m_ExpSlowdown != 0)
								continue;

							m_Pmb.SendTo(m_PublishName, t.m_Str, t.m_ttl);
						}
					}
				}
				// Removal happens after the enumeration ends, because removing during it would
				// break the enumerator.
				ie = vTempList.GetEnumerator();
				while (ie.MoveNext())
				{
					t = (Tuple) ie.GetCurrent();
					m_vRegNames.Remove(t);
							
				}
			} // lock m_vRegNames
			XPDateTime d2 = new XPDateTime();
			long now2 = d2.GetTimeInMilliSeconds();
			vTempList = new XPArrayList();
			lock (m_vSeenNames)
			{
				ie = m_vSeenNames.GetKeys();
				while (ie.MoveNext())
				{
					System.String key = (System.String) ie.GetCurrent();
					// Names not heard again within NAME_ENTRY_TTL_MS are dropped. The default is
					// 5000 × (32 + 5) = 185000 ms, which is longer than the slowest advertisement
					// interval.
					if (now2 - ((XPDateTime) m_vSeenNames.GetElement(key)).GetTimeInMilliSeconds() > Tuple.NAME_ENTRY_TTL_MS)
						vTempList.Add(key);
				}
				ie = vTempList.GetEnumerator();
				while (ie.MoveNext())
				{
					if (m_vSeenNames.ContainsKey(ie.GetCurrent()))
						m_vSeenNames.RemoveElement(ie.GetCurrent());
				}
			} // lock m_vSeenNames
		}
	}
	#endregion
	#region inner class NamingHandler
	class NamingHandler : com.dalrilia.openkernel.pmb.IOKPmbListener
	{
		private PmbNaming m_Namer;
		
		public NamingHandler(PmbNaming Namer)
		{
			m_Namer = Namer;
		}
		
		/// <summary> Called when a message is received on a particular 
		/// PMB Name for which this object has registered a handler
		/// </summary>
		/// <param name="message">the <CODE>IOKPmbMessage</CODE> that was received
		/// </param>
		/// <param name="obj">some context information (Object)
		/// </param>
		public virtual void OnMessageReceived(com.dalrilia.openkernel.pmb.IOKPmbMessage message, System.Object obj)
		{
			// The context is the string given to RegisterHandler. It must be a string, or the cast
			// throws; unknown values are ignored.
			System.String strcontext = (System.String) obj;
			if (strcontext.Equals("NAME_VISIBLE"))
			{
				m_Namer.AddNameSeen(XPEncoding.GetString(message.GetMessage(), "UTF-8"));
			}
			else if (strcontext.Equals("NAME_REVOKED"))
			{
				m_Namer.RemoveName(XPEncoding.GetString(message.GetMessage(), "UTF-8"));
			}
			else if (strcontext.Equals("NAME_CHECK"))
			{
				m_Namer.CheckName(XPEncoding.GetString(message.GetMessage(), "UTF-8"));
			}
			else if (strcontext.Equals("NAME_RQ"))
			{
				m_Namer.GetNames(XPEncoding.GetString(message.GetMessage(), "UTF-8"));
			}
		}
	}
	#endregion

	internal class WorkerThread : IXPRunnable
	{
		private PmbNaming m_Namer;
		/// <summary>
		/// Maintain runs about every 1.7 s, more often than the advertisement period, so expiries
		/// are noticed within one tick.
		/// </summary>
		public const int WORKER_PERIOD_MS = 1736;
		
		public WorkerThread(PmbNaming Namer)
		{
			m_Namer = Namer;
		}
		
		/// <summary> The code for the worker thread that checks the names that this 
		/// process has seen and removes the out of date ones.
		/// </summary>
		public virtual void run()
		{
			XPThread.Sleep(500);
			// m_Pmb is created here, on the worker thread, after a 500 ms delay; callers before
			// this see null.
			PmbNaming.m_Pmb = new OKPmb();
			while (true)
			{
				// Exceptions are printed and the loop carries on, so one failed pass does not stop
				// the naming service.
				try
				{
					XPThread.Sleep(WORKER_PERIOD_MS);
					m_Namer.Maintain();
				}
				catch (System.Exception ex)
				{
					(new XPException(ex)).PrintStackTrace();
				}
			}
		}
	}

}
