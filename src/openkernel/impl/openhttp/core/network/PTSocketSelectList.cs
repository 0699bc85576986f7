/*
 * Keeps a lock-guarded list of sockets and hands them out in round-robin batches.
 * GetNextSocketList resumes at _nextIndex and wraps around, so when there are more sockets than
 * the batch size, repeated calls cycle through all of them.
 */
using System;
using System.Collections;
using System.Net.Sockets;

namespace com.dalrilia.openkernel.impl.openhttp.core.network
{
	public class PTSocketSelectList : PTOpenHttpBaseObject
	{
		private ArrayList/*<Socket>*/ _socketList;

		int _nextIndex;

		public PTSocketSelectList(PTOpenHttpService service) : base(service, "OpenKernel.OpenHttp.Network")
		{
			_socketList = new ArrayList();
		}

		public void AddSocket(Socket socket)
		{
			lock(this)
			{
				_socketList.Add(socket);
			}
		}

		public void RemoveSocket(Socket socket)
		{
			lock(this)
			{
				int index = _socketList.IndexOf(socket);

				if (index != -1)
				{
					// Removing an entry before the cursor shifts later entries down, so the
					// decrement keeps the cursor on the same next socket.
					if (index < _nextIndex)
					{
						_nextIndex--;
					}
					_socketList.RemoveAt(index);
				}
			}
		}

		public void GetNextSocketList(ArrayList/*<Socket>*/ socketList, int count) // out parameter
		{
			lock(this)
			{
				if (_socketList.Count == 0)
				{
					return;
				}

				// The batch is capped at the list size, so no socket repeats: with 5 sockets,
				// _nextIndex 3 and count 64, the batch is 3,4,0,1,2.
				int checkCount = count < _socketList.Count ? count : _socketList.Count;

				while (checkCount > 0)
				{
					if (_nextIndex >= _socketList.Count) // need to start from the beginning
					{
						_nextIndex = 0;
					}

					socketList.Add(_socketList[_nextIndex]);

					_nextIndex++;

					checkCount--;
				}
			}

		}

		public void Clear()
		{
			lock(this)
			{
				_socketList.Clear();
			}
		}
	}
}
