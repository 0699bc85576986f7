using System;
using System.Collections;
using System.Net.Sockets;
using System.Threading;

namespace com.dalrilia.openkernel.impl.openhttp.core.network
{
	/// <summary>
	/// One background thread polls up to 64 read and 64 write/connect sockets per Socket.Select
	/// call and dispatches readiness to the registered IPTAsyncSocketEvent handlers.
	/// </summary>
	public class PTSocketSelector : PTOpenHttpBaseObject
	{
		private const int MAX_SELECT_COUNT = 64;
		private const bool FOR_READING = true;
		private const int MAX_SELECT_EXCEPTION_COUNT = 10;

		private Thread _myThread = null;

		private PTSocketSelectList _selectReadList;
		private PTSocketSelectList _selectWriteList;
		private PTSocketSelectList _selectConnectList;

		private ArrayList/*<Socket>*/ _checkWrites;
		private ArrayList/*<Socket>*/ _checkReads;
		private ArrayList/*<Socket>*/ _checkConnects;

		private Hashtable _syncIOHash;
		private Hashtable _syncConnectHash;

		private bool _exited = false;

		private volatile bool _stopping = false;

		private int _timeoutMicroSec = 10000; // Default 10 ms

		// If selecting, don't allow writing a byte, so we can suppress counter operations.
		// wait for the next timeout, and let the selecting process clear out the pipe.
		private bool _selectingFlag = true;

		private int _selectExceptionCount = 0;

		public PTSocketSelector(PTOpenHttpService service) : base(service, "OpenKernel.OpenHttp.Network")
		{
		}

		public PTSocketSelector(PTOpenHttpService service, int timeoutMilliSec) : base(service, "OpenKernel.OpenHttp.Network")
		{
			// Socket.Select takes microseconds, so 15 ms becomes 15000.
			_timeoutMicroSec = timeoutMilliSec * 1000;
		}

		public void Start()
		{
			Logger.Debug("starting. Select  timeout {0} millisecond.", _timeoutMicroSec/1000);

			_selectConnectList = new PTSocketSelectList(GetParentService());
			_selectReadList = new PTSocketSelectList(GetParentService());
			_selectWriteList = new PTSocketSelectList(GetParentService());

			_checkReads = new ArrayList();
			_checkWrites = new ArrayList();
			_checkConnects = new ArrayList();

			// Guarud against exception from the threads -- since they lock on the hash table.
			_syncConnectHash = Hashtable.Synchronized(new Hashtable());
			_syncIOHash = Hashtable.Synchronized(new Hashtable());

			_stopping = false;
			_myThread = new Thread(new ThreadStart(Run));
			_myThread.IsBackground = true;
			_myThread.Start();

			Logger.Debug("started.");
		}

		public void Stop()
		{
			Logger.Debug("Stopping.");

			// Interrupt only takes effect once the thread blocks in Monitor.Wait or Thread.Sleep;
			// Stop spins until the loop sets _exited.
			_stopping = true;
			_myThread.Interrupt();

			// Need to wait here for the selector thread to exit
			while (_exited == false)
			{
				Thread.Sleep(0);
			}

			Logger.Debug("Stopped.");
		}

		public void AddConnect(Socket socket, IPTAsyncSocketEvent ev)
		{
			// Locking order issue -- hopefully this is safe
			_syncConnectHash[socket] = ev;

			_selectConnectList.AddSocket(socket);

			lock (this)
			{
				// Pulse only when the thread is parked in Wait; while it is selecting, the new
				// socket is picked up within the next timeout.
				if (_selectingFlag == false)
				{
					// Interrupt the selector
					Monitor.Pulse(this);
				}
			}
		}

		public void RemoveConnect(Socket socket)
		{
			_selectConnectList.RemoveSocket(socket);
			_syncConnectHash.Remove(socket);
		}

		public void AddRead(Socket socket, IPTAsyncSocketEvent ev)
		{
			_syncIOHash[socket] = ev;
			_selectReadList.AddSocket(socket);

			lock (this)
			{
				if (_selectingFlag == false)
				{
					// Interrupt the selector
					Monitor.Pulse(this);
				}
			}
		}

		public void RemoveRead(Socket socket)
		{
			_selectReadList.RemoveSocket(socket);
		}

		public void AddWrite(Socket socket, IPTAsyncSocketEvent ev)
		{
			_syncIOHash[socket] = ev;
			_selectWriteList.AddSocket(socket);

			lock (this)
			{
				if (_selectingFlag == false)
				{
					// Interrupt the selector
					Monitor.Pulse(this);
				}
			}
		}

		public void RemoveWrite(Socket socket)
		{
			_selectWriteList.RemoveSocket(socket);
		}

		public void AddReadWrite(Socket socket, IPTAsyncSocketEvent ev)
		{
			_syncIOHash[socket] = ev;
			_selectReadList.AddSocket(socket);
			_selectWriteList.AddSocket(socket);

			lock (this)
			{
				if (_selectingFlag == false)
				{
					// Interrupt the selector
					Monitor.Pulse(this);
				}
			}
		}

		public void RemoveReadWrite(Socket socket)
		{
			_selectReadList.RemoveSocket(socket);
			_selectWriteList.RemoveSocket(socket);
			_syncIOHash.Remove(socket);
		}

		public void RemoveSocket(Socket socket)
		{
			RemoveConnect(socket);
			RemoveReadWrite(socket);
		}

		// Closely following the IO Selector model
		private void Run()
		{

			ProcessSelection();
		}

		private IList/*<Socket>*/ GetCheckReads()
		{
			_checkReads.Clear();

			_selectReadList.GetNextSocketList(_checkReads, MAX_SELECT_COUNT);

			Logger.Debug("Check read count {0}.", _checkReads.Count);

			return _checkReads.Count == 0 ? null : _checkReads;
		}

		private IList/*<Socket>*/ GetCheckWrites(ref IList/*<Socket>*/ failConnects)
		{
			failConnects = null;

			_checkWrites.Clear();
			_checkConnects.Clear();

			// Give first preference to write.
			_selectWriteList.GetNextSocketList(_checkWrites, MAX_SELECT_COUNT);

			// Connect checks share the write batch: with 50 pending writes, at most 14 connecting
			// sockets are checked.
			int connectCount = MAX_SELECT_COUNT - _checkWrites.Count;

			if (connectCount > 0)
			{
				_selectConnectList.GetNextSocketList(_checkConnects, connectCount);

				Logger.Debug("Check connect count {0}.", _checkConnects.Count);

				// Note: There is a corner case where one of the connect is writable.  We will call the Writable 
				// function for the socket with no pending request.  In that case, the selector will be removed 
				// from the selector list, and move the connect in the socket.  This leaves a possibility that 
				// we might loose the connect state, if one arrives between these two steps.  This probably 
				// will not lead to indeterminate behavior, because we handle this type of event.
				if (_checkConnects.Count > 0)
				{
					_checkWrites.AddRange(_checkConnects);
					// Pending connects are also checked for errors, because Windows reports a
					// failed non-blocking connect in the error set.
					failConnects = _checkConnects;
				}
			}

			Logger.Debug("Check write count {0}.", _checkWrites.Count);

			return _checkWrites.Count == 0 ? null : _checkWrites;
		}

		private void ProcessSelection()
		{
			while (!_stopping)
			{
				try
				{
					IList/*<Socket>*/ checkReads;
					IList/*<Socket>*/ checkWrites;
					IList/*<Socket>*/ checkErrors = null; // out parameter

					checkReads = GetCheckReads();
					checkWrites = GetCheckWrites(ref checkErrors);

					if (checkReads != null || checkWrites != null)
					{
						Logger.Debug("Processsing {0} read sockets, {1} write sockets", checkReads != null ? checkReads.Count : 0, checkWrites != null ? checkWrites.Count : 0);

						// Select removes sockets that are not ready from the lists passed in, so
						// afterward each list holds only the ready ones.
						Socket.Select(checkReads, checkWrites, checkErrors, _timeoutMicroSec);

						// reset the select exception count when there was a successful select
						_selectExceptionCount = 0;

						if (checkReads != null && checkReads.Count > 0)
						{
							ProcessReads(checkReads);
						}

						// Errors go before writes: where a failed connect also shows as writable
						// (Linux), it must be reported as a failure, not as connected.
						if (checkErrors != null && checkErrors.Count > 0)
						{
							ProcessErrors(checkErrors);
						}

						if (checkWrites != null && checkWrites.Count > 0)
						{
							ProcessWrites(checkWrites);
						}
					}
					else
					{
						lock (this)
						{
							_selectingFlag = false;
							// Parks until an Add method pulses or the select timeout elapses; lock ownership
							// makes the flag checks in the Add methods consistent with this wait.
							Monitor.Wait(this, _timeoutMicroSec / 1000); // wait until notified of a change then start the processing.
							// currently, thread continues if it's notified that it should stop waiting.
							_selectingFlag = true;
						}
					}
				}

				catch (ThreadInterruptedException)
				{
					break;
				}
				catch (Exception e)
				{
					try
					{
						_selectExceptionCount++;

						Logger.Error(e, "Exception in selector. Exception count " + _selectExceptionCount);

						// Repeated socket errors usually mean a closed handle remains in a list;
						// after 10 the lists are scanned one socket at a time and only bad handles
						// are dropped.
						if (e is SocketException)
						{
							SocketException se = (SocketException) e;

							// This is what we expected 10038 The descriptor is not a socket.

							Logger.Error("Socket error code: " + se.ErrorCode);

							// If there is a lot of error, just remove the socket list we can't handle.
							if (_selectExceptionCount >= MAX_SELECT_EXCEPTION_COUNT)
							{
								CleanUpInvalidSocket(_selectConnectList);
								CleanUpInvalidSocket(_selectReadList);
								CleanUpInvalidSocket(_selectWriteList);

								_selectExceptionCount = 0;
							}
						}
						else
						{
							if (_selectExceptionCount >= MAX_SELECT_EXCEPTION_COUNT)
							{
								// Clean all
								_selectConnectList.Clear();
								_selectReadList.Clear();
								_selectWriteList.Clear();

								_selectExceptionCount = 0;
							}
						}

						// Don't serve any new request in this period.
						Thread.Sleep(50);
					}
					catch (Exception ex)
					{
						Logger.Error(ex, "exception while processing an exception in selector");
					}
				}
			}

			_exited = true;

			Logger.Debug("Selector thread exiting.");
		}

		private void ProcessReads(IList reads)
		{
			foreach (Socket s in reads)
			{
				IPTAsyncSocketEvent ev = (IPTAsyncSocketEvent) _syncIOHash[s];

				if (ev != null)
				{
					try
					{
						ev.Readable();
					}
					catch (Exception e)
					{
						ev.Exception(e);
					}
				}
				else
				{
					Logger.Warn("socket read event processor not found.");

					_syncIOHash.Remove(s);
				}
			}
		}

		private void ProcessWrites(IList/*<Socket>*/ writes)
		{
			foreach (Socket s in writes)
			{
				IPTAsyncSocketEvent ev;

				if ((ev = (IPTAsyncSocketEvent) _syncIOHash[s]) != null)
				{
					try
					{
						ev.Writable();
					}
					catch (Exception e)
					{
						ev.Exception(e);
					}
				}
				else
				{
					// Corner case - connected successfully
					if ((ev = (IPTAsyncSocketEvent) _syncConnectHash[s]) != null)
					{
						try
						{
							if (ev.Connected())
							{
								// Move the socket from connect to IO
								RemoveConnect(s);
								AddReadWrite(s, ev);
							}
						}
						catch (Exception e)
						{
							ev.Exception(e);
						}
					}
					else
					{
						Logger.Warn("socket write event processor not found.");

						_syncIOHash.Remove(s);
					}
				}
			}
		}

		// Errors only reported on connect
		private void ProcessErrors(IList/*<Socket>*/ errors)
		{
			foreach (Socket s in errors)
			{
				IPTAsyncSocketEvent ev;

				if ((ev = (IPTAsyncSocketEvent) _syncConnectHash[s]) != null)
				{
					try
					{
						ev.ConnectFailure();

						_syncConnectHash.Remove(s);
					}
					catch (Exception e)
					{
						ev.Exception(e);
					}
				}
				else
				{
					Logger.Warn("socket connect event processor not found.");

					_syncConnectHash.Remove(s);
				}
			}
		}

		// Find any invalid socket handle in the list and remove it.  A lot of work for clean up
		// it is not clear how the caller can identify the error.
		private void CleanUpInvalidSocket(PTSocketSelectList socketList)
		{
			ArrayList/*<Socket>*/ sockets = new ArrayList();

			// Int32.MaxValue is capped to the list size, so this takes every socket once.
			socketList.GetNextSocketList(sockets, Int32.MaxValue);

			ArrayList/*<Socket>*/ checkSocket = new ArrayList();

			for (int i = 0; i < sockets.Count; i++)
			{
				Socket s = (Socket) sockets[i];

				checkSocket.Add(s);

				try
				{
					// Selecting one socket at a time shows which handle makes Select throw.
					Socket.Select(checkSocket, checkSocket, checkSocket, 1);
				}
				catch (Exception e)
				{
					Logger.Error(e, "invalid socket handle: " + s.Handle);

					RemoveSocket(s);
				}

				checkSocket.Clear();
			}
		}

	}
}
