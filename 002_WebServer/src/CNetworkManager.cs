/*
 * A Unity component owns the single CNetworkConnect and is found or created on demand by
 * GetInstance. When GetInstance creates it, it is kept across scene loads. Received packets are
 * drained in Update, FixedUpdate and LateUpdate, and sends are pumped in LateUpdate. Incoming data
 * fans out through the static PacketProc and OnDisconnected events. ConnectNetwork starts a
 * coroutine that polls once a second until the connection is up or the wait runs out, then raises
 * OnConnectEvent with the outcome.
 */
using UnityEngine;
using System.Collections;
using System;

public class CNetworkManager : MonoBehaviour
{
	/// <summary>
	/// Each event starts with an empty delegate, so raising it works even with no subscribers.
	/// </summary>
	public static event Action<bool> OnConnectEvent = delegate {} ;
	public static event Action<int> Disconnected = delegate {} ;
	public static event Action<int> OnDisconnected = delegate {} ;
	public static event Action<byte[],bool> PacketProc = delegate {};

	static CNetworkManager s_Instance = null;

	private bool	isInit = false;
	private CNetworkConnect m_Connection;

	int m_ConnetID;	//connect bu accepter

	string m_ip = "203.0.113.10";
	int m_port = 10000;
	
	public static CNetworkManager GetInstance()
	{
		if (s_Instance == null)
		{
			// A manager already in the scene is reused. Init runs in both cases, and its isInit
			// guard ensures the connection is built only once.
			s_Instance = FindObjectOfType(typeof(CNetworkManager)) as CNetworkManager ;
			if(s_Instance == null )
			{
				var mgr = new GameObject("CNetworkManager");
				s_Instance = mgr.AddComponent(typeof(CNetworkManager)) as CNetworkManager;
				DontDestroyOnLoad(s_Instance);
			}

			s_Instance.Init();
		}
		return s_Instance;
	}
	
	void Init()
	{
		if (isInit == false)
		{
			isInit = true;
			m_Connection = new CNetworkConnect();
			m_Connection.Init(this);
		}
		

	}
	void Start()
	{
	}
	void LateUpdate()
	{
		if(isInit)
		{
			if (m_Connection != null)
			{
				m_Connection.MsgUpdate();
				m_Connection.MsgSend();
			}
		}
	}
	
	void Update() 
	{

		if(isInit)
		{
			if (m_Connection != null)
			{
				m_Connection.MsgUpdate();
			}
		}

	}

	void FixedUpdate() 
	{
		if(isInit)
		{
			if (m_Connection != null)
			{
				m_Connection.MsgUpdate();
			}
		}
		
	}

	public void MsgUpdate()
	{
		if(isInit)
		{
			if (m_Connection != null)
			{
				m_Connection.MsgUpdate();
				m_Connection.MsgSend();
			}
		}
	}

	public bool IsConnected()
	{
		if(m_Connection == null)
		{
			return false;
		}

		return m_Connection.connected;

	}
	
	
	public void OnShutdown ()
	{
		if (isInit)
		{
			if (m_Connection != null)
			{
				m_Connection.OnShutdown();
			}

		}
	}
	
	
	void OnApplicationQuit()
	{
		if (isInit)
		{
			if (m_Connection != null)
			{
				m_Connection.OnApplicationQuit();
			}
			
		}
		
	}
	


	//生成线程,连接中..
	public void ConnectNetwork(string ip, int port)
	{
		m_ip = ip;
		m_port = port;

		// Connect and the polling both run inside the coroutine, so this call returns at once; the
		// result arrives through OnConnectEvent.
		StartCoroutine(WaitForConnect());

	}
	
	IEnumerator WaitForConnect()
	{
		Debug.Log("NetworkLoader:: WaitForConnection start");
		m_Connection.Connect(m_ip, m_port);

		DateTime start = DateTime.Now;
		
		while (!(m_Connection.connected))
		{		
			yield return new WaitForSeconds(1.0f);

			DateTime now = DateTime.Now;

			// The loop ends either when connected or when the elapsed-seconds check passes. The
			// event below fires in both cases with the current connection state, so subscribers
			// must check the bool.
			if (10 < (now - start).Seconds)
			{
				Debug.Log(" -- Connection timeout");
				break;
			}

        }

		if ( OnConnectEvent != null )
		{
			OnConnectEvent( this.m_Connection.connected );
		}

		Debug.Log("NetworkLoader:: WaitForConnection end");



		yield break;
	}

	



	public void SendPacketMessage<T>(MESSAGETYPE type, T ms)
	{
		// The tick is game time in milliseconds; for example, Time.time 2.5 gives 2500.
		uint nTick = (uint)(Time.time*1000.0f);
		
		PacketStruct<T> ps = new PacketStruct<T>((short)type, GD.m_MyMob, nTick, ms);
		Send(ps.ToSend());		
	}

	public void Send(Packet packet)
	{
		// Packets sent while disconnected are dropped, not queued.
		if(m_Connection.connected == false)
		{
			return;
		}
		
        m_Connection.Send(packet.Data);
	}

	public void Send(byte[] data)
	{
		if (data == null)
			return;

		if (m_Connection.connected == false)
		{
			return;
		}

		m_Connection.Send(data);
	}

	public virtual void OnNetworkResult(int result)
	{
	}

	public virtual void OnNetworkDisconnected( int result )
	{
		
		if ( OnDisconnected != null )
		{
			OnDisconnected( result );
		}

		if (result == 0)
		{
			// success
			return;
		}


	}

	public virtual void OnReply(object[] args)
	{
		if(args.Length < 3)
		{
			Debug.Log("[NetworkLoader] invalid responses");
			return;
		}
	
		if (PacketProc != null)
		{
			// args[2] holds the raw packet bytes placed there by CNetworkConnect.MsgUpdate.
			// Subscribers receive them with the flag set to true.
			byte[] data = (byte[])args[2] as byte[];

			PacketProc( data, true );
		}
		
	}

	void OnApplicationPause(bool pauseStatus)
	{
	}

	
	
}
