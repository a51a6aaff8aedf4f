/*
 * Wraps one Worker and a pair of byte-array queues. Send adds outgoing packets, MsgSend pumps the
 * worker and drops it once it is stopping or stopped, and MsgUpdate drains received packets into
 * the owning CNetworkManager. Init must run before Connect or Send, since it creates the queues
 * the worker is built around and sets the manager that callbacks report to. OnShutdown stops and
 * releases the worker so a later Connect can build a new one.
 */
using CNetworkTCPDLL;
using UnityEngine;

public class CNetworkConnect  
{
	private CNetworkManager m_NetworkMgr;

	private Worker worker;

	int m_playerID = 0;

	public int playerID
	{
		get{ return m_playerID; }
		set { m_playerID = value; }
	}

	public bool 		isInit = false;

	public bool 		connected
	{
		get
		{
			if (worker == null)
				return false;
			
			return (worker.isConnected);

		}
	}

	public bool 		isRunning
	{
		get; set;
	}

	public bool 		isStopping
	{
		get
		{
			if (worker == null)
				return false;
			
			return worker.isStopping;

		}
	}

	public bool 		isStopped
	{
		get 
		{
			if (worker == null)
				return false;
			
			return worker.isStopped;
			
		}
	}
	
	
	/// <summary>
	/// Created once in Init and handed to each new Worker, so the same two queues persist across
	/// reconnects.
	/// </summary>
	private MessageQueue<byte[]> sendQueue;
	private MessageQueue<byte[]> recvQueue;
	
	public void Init(CNetworkManager mgr)
	{
		
		m_NetworkMgr = mgr;
		sendQueue = new MessageQueue<byte[]>();
		recvQueue = new MessageQueue<byte[]>();
		
		isInit = true;

	}

	void OnLog(string log)
	{
	}
	
	/// <summary>
	/// Forwards the worker's disconnect code to the manager, which then raises its OnDisconnected
	/// event; m_NetworkMgr must already be set by Init.
	/// </summary>
	void OnDisconned(int nCode)
	{
		m_NetworkMgr.OnNetworkDisconnected(nCode);
	}
	
	public void Connect(string ip, int port)
	{
		if (worker == null || worker.isStopping)
		{
			// Connect is a no-op while a live worker exists (a dropped one is replaced); call
			// OnShutdown first to reconnect to a different address.
			worker = new Worker(ip, port, sendQueue, recvQueue, new Worker.delegateDisconneted(this.OnDisconned), new Worker.delegateLog(this.OnLog));
		}
	}
	
	public void MsgSend()
	{
		if (worker != null)
		{
			// Dropping a finished or stopping worker instead of updating it lets the next Connect
			// build a fresh one, since Connect only replaces a null or stopping worker.
			if (worker.isStopped == true)
			{
				worker = null;
			}
			else if (worker.isStopping == true)
			{
				worker = null;
				UnityEngine.Debug.Log("Update - > isStopping -> work < null");
			}
			else
			{
				worker.Update();
			}
		}
		
	}
	
	public void MsgUpdate()
	{
		if (recvQueue == null)
			return;

		// Client
		if (recvQueue.count() > 0)
		{
			// Draining stops as soon as the worker is gone or not running, and whatever remains
			// stays queued for a later call.
			while(worker != null && worker.isRunning)
			{
				byte[] data =  recvQueue.dequeue();
				if (data == null)
					break;
				
				// Anything shorter than the 12-byte header that PacketStruct.ToSend builds is
				// discarded.
				if (data.Length < 12)
				{
					continue;
				}
				
				// Reads the first two bytes as a little-endian number. For example, bytes 0xFF,
				// 0xFF give 255 + 255*256 = 65535, the value that routes the third byte to
				// OnNetworkResult.
				int type = (int)data[0]+((int)data[1]*256);
				
				if (type == 65535)
				{
					m_NetworkMgr.OnNetworkResult(data[2]);
				}
				else
				{
					// OnReply rejects arrays with fewer than three entries and reads the raw
					// packet from index 2.
					object[] values = new object[3];
					
					values[0] = 0;
					values[1] = type;
					values[2] = data;
					
					m_NetworkMgr.OnReply(values);
				}

			}
			
		}

	}
	
	public void Send(byte[] sendData)
	{
		if (sendData == null)
			return;

		// server
		sendQueue.enqueue(sendData);
	}
	//방에 나가는경우에 연결을 해제
	public void OnShutdown()
	{
		if (worker != null)
		{
			// isRunning is cleared first. Shutdown is requested only when the worker is not
			// already stopping, and the reference is dropped on every path so that Connect can
			// create a new worker.
			isRunning = false;
			if (worker.isStopped == true)
			{
				worker = null;
			}
			else
			{
				if (worker.isStopping == false)
				{
					UnityEngine.Debug.Log( " before shutdown ");
					worker.Shutdown();
				}
				UnityEngine.Debug.Log( " after shutdown");
				worker = null;
			}

		}
		
	}
	
	//어플 종료이고
	public void OnApplicationQuit()
	{
		UnityEngine.Debug.Log("OnShutdown << OnApplicationQuit");
		OnShutdown();
		
	}
}
