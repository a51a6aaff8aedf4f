// Stand-in for the game's matching/battle server (a plain stand-in, not a rebuilt game server):
// the TCP part both share. Listens on 127.0.0.1 only, one reader thread per client (at most
// MaxPeers), frames packets as the client library does (2-byte little-endian total length with the
// 12-byte header), marshals them with the project's PacketStruct / PacketToStruct and stamps its
// own millisecond tick into every packet it sends. All handling runs under one lock per server.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Servers
{
	public sealed class TcpPeer
	{
		internal readonly Socket m_Socket;
		internal Thread m_Thread;
		readonly object m_SendLock = new object();
		bool m_Closed;

		// What the server keeps about this connection (its member or unit).
		public object State;

		internal TcpPeer(Socket socket)
		{
			m_Socket = socket;
		}

		public bool Closed
		{
			get { return m_Closed; }
		}

		// One write per packet, so a header is never split by the sender.
		public void Send(byte[] packet)
		{
			lock (m_SendLock)
			{
				if (m_Closed)
					return;
				try
				{
					m_Socket.Send(packet);
				}
				catch (Exception)
				{
					Close();
				}
			}
		}

		public void Close()
		{
			m_Closed = true;
			try
			{
				m_Socket.Shutdown(SocketShutdown.Both);
			}
			catch (Exception)
			{
			}
			m_Socket.Close();
		}
	}

	public abstract class TcpStandIn
	{
		const int HeaderLength = 12;
		const int MaxPacketLength = 5120;
		const int MaxPeers = 256;

		// Starts at 1,000,000,000 ms: above any client's Time.time*1000, below 2^31 (the clients' clock sync
		// subtracts their own tick from it as a uint in GameManager and casts it to int in SceneMatching).
		static readonly Stopwatch s_Clock = Stopwatch.StartNew();

		protected readonly object m_Lock = new object();
		readonly List<TcpPeer> m_Peers = new List<TcpPeer>();
		readonly string m_Name;
		TcpListener m_Listener;
		Thread m_AcceptThread;
		Thread m_TimerThread;
		ManualResetEvent m_Stop;

		protected TcpStandIn(string name)
		{
			m_Name = name;
		}

		public static uint Tick
		{
			get { return 1000000000u + (uint)s_Clock.ElapsedMilliseconds; }
		}

		public void Start(int port)
		{
			Stop();
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			m_Listener = listener;
			m_Stop = new ManualResetEvent(false);
			m_AcceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = m_Name + " accept" };
			m_AcceptThread.Start();
			m_TimerThread = new Thread(TimerLoop) { IsBackground = true, Name = m_Name + " timer" };
			m_TimerThread.Start();
		}

		public void Stop()
		{
			if (m_Listener == null)
				return;
			m_Stop.Set();
			m_Listener.Stop();
			m_AcceptThread.Join(2000);
			m_TimerThread.Join(2000);
			List<TcpPeer> peers;
			lock (m_Lock)
				peers = new List<TcpPeer>(m_Peers);
			foreach (TcpPeer peer in peers)
				peer.Close();
			foreach (TcpPeer peer in peers)
			{
				if (peer.m_Thread != null)
					peer.m_Thread.Join(2000);
			}
			lock (m_Lock)
				Reset();
			m_Listener = null;
		}

		protected abstract void OnPacket(TcpPeer peer, MESSAGETYPE type, byte[] data);

		protected abstract void OnClosed(TcpPeer peer);

		// Called about four times a second under the lock.
		protected abstract void OnTimer();

		// Forgets every room and member once all connections are gone.
		protected abstract void Reset();

		void AcceptLoop()
		{
			while (!m_Stop.WaitOne(0))
			{
				Socket socket;
				try
				{
					socket = m_Listener.AcceptSocket();
				}
				catch (Exception)
				{
					return;	// the listener was stopped
				}
				socket.NoDelay = true;
				socket.SendTimeout = 3000;
				TcpPeer peer = new TcpPeer(socket);
				lock (m_Lock)
				{
					if (m_Peers.Count >= MaxPeers || m_Stop.WaitOne(0))
					{
						peer.Close();
						continue;
					}
					m_Peers.Add(peer);
				}
				peer.m_Thread = new Thread(() => ReadLoop(peer)) { IsBackground = true, Name = m_Name + " peer" };
				peer.m_Thread.Start();
			}
		}

		void ReadLoop(TcpPeer peer)
		{
			byte[] head = new byte[2];
			try
			{
				while (ReadExactly(peer.m_Socket, head, 0, 2))
				{
					int length = head[0] | (head[1] << 8);
					if (length < HeaderLength || length > MaxPacketLength)
						break;
					byte[] data = new byte[length];
					data[0] = head[0];
					data[1] = head[1];
					if (!ReadExactly(peer.m_Socket, data, 2, length - 2))
						break;
					lock (m_Lock)
					{
						try
						{
							OnPacket(peer, (MESSAGETYPE)BitConverter.ToInt16(data, 4), data);
						}
						catch (Exception e)
						{
							Console.WriteLine("[" + m_Name + "] " + e);
						}
					}
				}
			}
			catch (Exception)
			{
				// a reset or closed socket ends the connection
			}
			peer.Close();
			lock (m_Lock)
			{
				if (m_Peers.Remove(peer))
					OnClosed(peer);
			}
		}

		static bool ReadExactly(Socket socket, byte[] buffer, int offset, int count)
		{
			while (count > 0)
			{
				int read = socket.Receive(buffer, offset, count, SocketFlags.None);
				if (read <= 0)
					return false;
				offset += read;
				count -= read;
			}
			return true;
		}

		void TimerLoop()
		{
			while (!m_Stop.WaitOne(250))
			{
				lock (m_Lock)
				{
					try
					{
						OnTimer();
					}
					catch (Exception e)
					{
						Console.WriteLine("[" + m_Name + "] " + e);
					}
				}
			}
		}

		// The whole struct (its Session head is replaced by the header) as the client sends it.
		protected static byte[] Pack<T>(MESSAGETYPE type, ushort id, T msg)
		{
			return new PacketStruct<T>((short)type, id, Tick, msg).ToSend();
		}

		// False (and msg untouched) when the packet length is not the struct's size.
		protected static bool Read<T>(byte[] data, ref T msg)
		{
			return PacketToStruct<T>.ToStruct(data, BitConverter.ToInt16(data, 0), ref msg);
		}

		// A received packet passed on as it came, with the session it is about and this server's tick.
		protected static byte[] Relay(byte[] data, ushort id)
		{
			byte[] copy = (byte[])data.Clone();
			BitConverter.GetBytes(id).CopyTo(copy, 6);
			BitConverter.GetBytes(Tick).CopyTo(copy, 8);
			return copy;
		}

		// A struct with every fixed-size array allocated, as FN.NewStruct makes them.
		internal static T New<T>()
		{
			T msg = default(T);
			FN.NewStruct<T>(ref msg);
			return msg;
		}
	}
}
