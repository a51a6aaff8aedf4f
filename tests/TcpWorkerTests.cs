using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CNetworkTCPDLL;
using Xunit;

// The job "exchange packets with a game server over TCP": Worker with its two queues, as
// CNetworkConnect drives it, against a listener on this machine.
public class TcpWorkerTests : IDisposable
{
	TcpListener m_Listener;
	MessageQueue<byte[]> m_Send = new MessageQueue<byte[]>();
	MessageQueue<byte[]> m_Recv = new MessageQueue<byte[]>();
	List<int> m_Codes = new List<int>();
	Worker m_Worker;
	Socket m_Peer;

	public TcpWorkerTests()
	{
		m_Listener = new TcpListener(IPAddress.Loopback, 0);
		m_Listener.Start();
		int port = ((IPEndPoint)m_Listener.LocalEndpoint).Port;
		m_Worker = new Worker("127.0.0.1", port, m_Send, m_Recv, code => { lock (m_Codes) m_Codes.Add(code); }, log => { });
		m_Peer = m_Listener.AcceptSocket();
		Until(() => m_Worker.isConnected && m_Worker.isRunning);
	}

	public void Dispose()
	{
		m_Worker.Shutdown();
		m_Peer.Close();
		m_Listener.Stop();
	}

	static void Until(Func<bool> cond)
	{
		DateTime end = DateTime.Now.AddSeconds(5);
		while (!cond())
		{
			Assert.True(DateTime.Now < end, "timed out");
			Thread.Sleep(5);
		}
	}

	// A packet: 2-byte little-endian total length, then message id at 4, sender at 8, then body.
	static byte[] Packet(short msg, int body, byte fill)
	{
		byte[] p = new byte[Worker.HEADER_LENGTH + body];
		BitConverter.GetBytes((short)p.Length).CopyTo(p, 0);
		BitConverter.GetBytes(msg).CopyTo(p, 4);
		for (int i = Worker.HEADER_LENGTH; i < p.Length; i++) p[i] = fill;
		return p;
	}

	static byte[] Concat(byte[] a, byte[] b)
	{
		byte[] c = new byte[a.Length + b.Length];
		a.CopyTo(c, 0);
		b.CopyTo(c, a.Length);
		return c;
	}

	List<byte[]> Received(int n)
	{
		Until(() => m_Recv.count() >= n);
		List<byte[]> list = new List<byte[]>();
		for (int i = 0; i < n; i++) list.Add(m_Recv.dequeue());
		return list;
	}

	[Fact]
	public void TwoPacketsInOneSendArriveWholeAndInOrder()
	{
		byte[] a = Packet(101, 28, 0xAA), b = Packet(102, 48, 0xBB);
		m_Peer.Send(Concat(a, b));
		List<byte[]> got = Received(2);
		Assert.Equal(a, got[0]);
		Assert.Equal(b, got[1]);
	}

	// Split inside the body, or between the two bytes of the length.
	[Theory]
	[InlineData(100)]
	[InlineData(1)]
	public void PacketSplitAcrossTwoSendsArrivesWhole(int first)
	{
		byte[] a = Packet(103, 288, 0xCC), next = Packet(104, 8, 0xDD);
		m_Peer.Send(a, 0, first, SocketFlags.None);
		Thread.Sleep(100);
		Assert.Equal(0, m_Recv.count());
		// The rest of the packet and a whole one behind it in the same send.
		m_Peer.Send(Concat(a[first..], next));
		List<byte[]> got = Received(2);
		Assert.Equal(a, got[0]);
		Assert.Equal(next, got[1]);
	}

	// The middle message fits the 2048-byte send buffer, or is larger than it.
	[Theory]
	[InlineData(1500)]
	[InlineData(3000)]
	public void UpdateSendsTheQueuedMessagesInOrder(int middle)
	{
		byte[] a = Packet(201, 20, 1), b = Packet(202, middle, 2), c = Packet(203, 700, 3);
		m_Send.enqueue(a);
		m_Send.enqueue(b);
		m_Send.enqueue(c);
		m_Worker.Update();
		byte[] expected = Concat(Concat(a, b), c);
		byte[] got = new byte[expected.Length];
		int read = 0;
		m_Peer.ReceiveTimeout = 5000;
		while (read < got.Length)
			read += m_Peer.Receive(got, read, got.Length - read, SocketFlags.None);
		Assert.Equal(expected, got);
		Assert.Equal(0, m_Send.count());
	}

	[Theory]
	[InlineData(11)]
	[InlineData(5121)]
	public void LengthOutsideTheFrameDisconnectsWithCode7(int length)
	{
		byte[] bad = new byte[16];
		BitConverter.GetBytes((ushort)length).CopyTo(bad, 0);
		m_Peer.Send(bad);
		Until(() => m_Worker.isStopped);
		Assert.Equal(new[] { 7 }, m_Codes);
		Assert.False(m_Worker.isConnected);
	}

	[Fact]
	public void PeerClosingGivesCode1()
	{
		m_Peer.Shutdown(SocketShutdown.Both);
		m_Peer.Close();
		Until(() => m_Worker.isStopped);
		Assert.Equal(new[] { 1 }, m_Codes);
	}

	[Fact]
	public void ShutdownGivesCode0Once()
	{
		m_Worker.Shutdown();
		m_Worker.Shutdown();
		Assert.Equal(new[] { 0 }, m_Codes);
		Assert.True(m_Worker.isStopped);
		// Nothing is sent after the worker stopped.
		m_Send.enqueue(Packet(301, 4, 0));
		m_Worker.Update();
		Assert.Equal(1, m_Send.count());
	}
}
