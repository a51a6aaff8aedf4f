/*
 * Runs a TCP client that connects from a thread-pool thread, splits the incoming byte stream into
 * length-prefixed packets for a shared receive queue, and sends byte arrays taken from a shared
 * send queue. The Worker constructor starts ThreadProc, which resolves the host, connects
 * asynchronously and waits on connectDone. Once connected, it starts a chain of BeginReceive calls
 * in which each ReceiveComplete cuts whole packets out of the buffer and issues the next read.
 * Sending happens only when the owner calls Update. Connect and receive failures mostly end in
 * Shutdown, which closes the socket once, releases both waits and reports a numeric code through
 * the disconnect delegate.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.Threading;

#region Class : 스레드
namespace CNetworkTCPDLL
{
#region  Class : 인큐,디큐
    /// <summary>
    /// Thread-safe FIFO shared between the worker's socket callbacks and the owning code; every
    /// operation takes objectlock, so enqueue and dequeue may run on different threads.
    /// </summary>
    public class MessageQueue<T>
    {
        /// <summary>
        /// Public, so callers can lock the same object to make several calls atomic, though count
        /// followed by dequeue is not atomic on its own.
        /// </summary>
        public object objectlock;
        private Queue<T> queue;
        public MessageQueue()
        {
            objectlock = new object();
            queue = new Queue<T>();
        }

        public int count()
        {
            lock (objectlock)
            {
                return queue.Count;
            }
        }
        /// <summary>
        /// Returns default(T) when empty instead of throwing, so for byte[] an empty queue reads as
        /// null; a queued null therefore looks the same as an empty queue to callers such as
        /// Update.
        /// </summary>
        public T dequeue()
        {
            lock (objectlock)
            {
                if (0 < queue.Count)
                {
                    T msg = queue.Dequeue();
                    return msg;
                }
            }
            return default(T);
        }
        public void enqueue(T item)
        {
            lock (objectlock)
            {
                queue.Enqueue(item);
            }
        }
    }
        #endregion

        #region Class : client Worker
    /// <summary>
    /// One client connection with state for connecting, stopping and reassembling packets, driven
    /// by socket callbacks and by the owner's calls to Update and Shutdown.
    /// </summary>
    public class Worker
    {
        public delegate void delegateLog(string log);
        public delegate void delegateDisconneted(int nCode);

        private int port;
        private string host;
        private int TotalSize;
        private MessageQueue<byte[]> sendQueue;
        private delegateLog Log;
        private delegateDisconneted FuncDisconned;
        private MessageQueue<byte[]> recvQueue;
        public Boolean isConnected { get; private set; }
        public Boolean isRunning { get; set; }
        public Boolean isStopped { get; private set; }
        public Boolean isStopping { get; private set; }
        private byte[] recvBuffer;
        private byte[] sendBuffer;
        /// <summary>
        /// Packets carry a 2-byte little-endian total length at offset 0, and that length counts
        /// the header, so valid lengths run from 12 to 5120.
        /// </summary>
        public const int HEADER_LENGTH = 12;
        /// <summary>
        /// Larger than RECV_BUFFER_SIZE, so one packet may need several reads; the assembly fields
        /// below carry it across them.
        /// </summary>
        public const int MAX_PACKET_LENGTH = 5120;
        public const int RECV_BUFFER_SIZE = 4096;
        public const int SEND_BUFFER_SIZE = 2048;
        private Socket socket;
        /// <summary>
        /// Holds ThreadProc's pool thread until Shutdown sets it, so that thread stays busy for the
        /// life of the connection.
        /// </summary>
        private ManualResetEvent shutdown;
        private ManualResetEvent connectDone;
        private bool isInit = false;

        /// <summary>
        /// Packet currently being filled, allocated at its full declared length once its length
        /// bytes are read.
        /// </summary>
        private byte[] m_abReceiveData;
        /// <summary>
        /// Total and filled size of a partly received packet; when either is zero, ReceiveComplete
        /// treats the next bytes as the start of a new packet.
        /// </summary>
        int m_iTotalAssemblySize = 0;
        int m_iCurAssemblySize = 0;
        /// <summary>
        /// Either 0 or 1: the count of bytes kept at the start of recvBuffer from the last read, so
        /// the next read is placed after them.
        /// </summary>
        int m_iRecvOffset = 0;

        /// <summary>
        /// Init runs before the thread is queued so the events and buffers exist before ThreadProc
        /// or any callback uses them; connecting begins as soon as the constructor returns.
        /// </summary>
        public Worker(string host, int port, MessageQueue<byte[]> sendQueue, MessageQueue<byte[]> recvQueue, delegateDisconneted func, delegateLog func0)
        {
            
            Init();
            this.FuncDisconned = new delegateDisconneted(func);
            this.Log = new delegateLog(func0);
            this.host = host;
            this.port = port;
            this.sendQueue = sendQueue;
            this.recvQueue = recvQueue;
            this.isConnected = false;
            this.isStopped = false;
            this.isStopping = false;
            ThreadPool.QueueUserWorkItem(this.ThreadProc);
        }

        /// <summary>
        /// Runs its body only on the first call, so a second call does not replace events that a
        /// thread may already be waiting on.
        /// </summary>
        public void Init()
        {
            if (this.isInit == false)
            {
                this.connectDone = new ManualResetEvent(false);
                this.shutdown = new ManualResetEvent(false);
                recvBuffer = new byte[RECV_BUFFER_SIZE];
                sendBuffer = new byte[SEND_BUFFER_SIZE];

                this.isInit = true;
            }

        }
        private void ThreadProc(Object state)
        {
            try
            {
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                Dns.BeginGetHostAddresses(host, ResolutionComplete, socket);
                // Blocks this pool thread until ConnectComplete signals, or until Shutdown signals
                // when resolution or connect fails.
                connectDone.WaitOne();
                // Set when Shutdown released connectDone after a failed resolve or connect, so no
                // receive is started on the closed socket.
                if (isStopping)
                    return;
                
                this.isConnected = true;
                this.isRunning = true;
                this.Receive(socket);
                shutdown.WaitOne();
            }
            catch (Exception e)
            {
                    Log(e.ToString());
            }
        }

        private void ResolutionComplete(IAsyncResult ar)
        {
            try
            {
                // The socket comes through AsyncState, so this callback uses the one ThreadProc
                // created.
                Socket socket = (Socket)ar.AsyncState;
                IPAddress[] addresses = Dns.EndGetHostAddresses(ar);
                if (0 < addresses.Length)
                {
                    // The first IPv4 address is tried, else the first resolved address.
                    IPAddress address = Array.Find(addresses, a => a.AddressFamily == AddressFamily.InterNetwork) ?? addresses[0];
                    socket.BeginConnect(new IPEndPoint(address, this.port), ConnectComplete, socket);
                }
                else
                {
                    // Code 2 means no addresses were resolved, 3 a resolution exception, and 4 a
                    // connect exception in ConnectComplete.
                    Shutdown(2);
                }
            }
            catch (Exception e)
            {
                Log(e.ToString());
                Shutdown(3);
            }
        }

        private void ConnectComplete(IAsyncResult ar)
        {
            try
            {
                ((Socket)ar.AsyncState).EndConnect(ar);
                connectDone.Set();
            }
            catch (Exception e)
            {
                Log(e.ToString());
                Shutdown(4);
            }
        }

        /// <summary>
        /// Reads into recvBuffer after any byte kept from the last read; only one read is pending
        /// at a time, because the next one is issued at the end of ReceiveComplete.
        /// </summary>
        private void Receive(Socket client)
        {
            try
            {
                if (socket == null)
                    return;
                socket.BeginReceive(recvBuffer, m_iRecvOffset, recvBuffer.Length - m_iRecvOffset, SocketFlags.None, ReceiveComplete, client);
            }
            catch (Exception)
            {
                if (isStopping == false)
                    Shutdown(6);
            }
        }

        private void ReceiveComplete(IAsyncResult ar)
        {
            try
            {
                if (socket == null)
                    return;
                int recv = ((Socket)ar.AsyncState).EndReceive(ar);
                TotalSize += recv;

                int iRecvPoint = 0;
                int iPacketLength;

                // A read of zero bytes means the peer closed the connection, reported as code 1.
                if (recv == 0)
                {
                    Shutdown(1);
                    return;
                }
                // Counts the kept byte as part of this read; for example, one byte kept and 10 new
                // bytes give recv 11, parsed from index 0.
                recv += m_iRecvOffset;
                m_iRecvOffset = 0;
                    
                do
                {
                    // Zero in either field means no packet is partly assembled, so the bytes at
                    // iRecvPoint start a new packet.
                    if (m_iTotalAssemblySize * m_iCurAssemblySize == 0)
                    {
                        // With one byte left, the 2-byte length cannot be read yet.
                        if (recv < 2)
                        {
                            // Keep the lone length byte at the start of the buffer for the next read.
                            recvBuffer[0] = recvBuffer[iRecvPoint];
                            m_iRecvOffset = 1;
                            break;
                        }
                        // Little-endian: bytes 0x40, 0x00 give 64, and 0x00, 0x14 give 5120.
                        iPacketLength = recvBuffer[iRecvPoint];
                        iPacketLength |= recvBuffer[iRecvPoint + 1] << 8;

                        // A bad length leaves the stream position unknown, so the connection is
                        // closed with code 7 instead of resynchronising.
                        if (iPacketLength < HEADER_LENGTH || MAX_PACKET_LENGTH < iPacketLength)
                        {
                            Shutdown(7);
                            return;
                        }
                        
                        // Only a packet that fills exactly what is left of this read ends the loop
                        // here. A length byte pair split across two reads is joined above.
                        if (iPacketLength == recv )
                        {
                            m_abReceiveData = new byte[iPacketLength];
                            Array.Copy(recvBuffer, iRecvPoint, m_abReceiveData, 0, iPacketLength);
                           
                            short MsgID = BitConverter.ToInt16(m_abReceiveData, 4);
                            int sendUserUID = BitConverter.ToInt32(m_abReceiveData, 8);

                            recvQueue.enqueue(m_abReceiveData);
                            m_iCurAssemblySize = 0;
                            m_iTotalAssemblySize = 0;
                            break;
                        }
                        // More than one packet is in this read: this one is queued and the loop
                        // goes on at the next packet's length bytes.
                        if (iPacketLength < recv)
                        {
                            m_abReceiveData = new byte[iPacketLength];
                            Array.Copy(recvBuffer, iRecvPoint, m_abReceiveData, 0, iPacketLength);
                          
                            iRecvPoint += iPacketLength;
                            recv -= iPacketLength;

                            recvQueue.enqueue(m_abReceiveData);

                            short MsgID = BitConverter.ToInt16(m_abReceiveData, 4);
                            int sendUserUID = BitConverter.ToInt32(m_abReceiveData, 8);
                           
                        }
                        else
                        {
                            // The packet runs past this read; for example, a 5000-byte packet
                            // whose first 4096 bytes arrive here sets total 5000 and current 4096.
                            m_abReceiveData = new byte[iPacketLength];
                            Array.Copy(recvBuffer, iRecvPoint, m_abReceiveData, 0, recv);
                            m_iTotalAssemblySize = iPacketLength;
                            m_iCurAssemblySize = recv;
                            break;
                        }
                        
                    }
                    else
                    {
                        // Continuing the example, iRemain is 904; a next read of 1000 bytes
                        // completes the packet and leaves 96 bytes to parse as a new packet.
                        int iRemain = m_iTotalAssemblySize - m_iCurAssemblySize;
                        if (iRemain > recv)
                        {
                            Array.Copy(recvBuffer, iRecvPoint, m_abReceiveData, m_iCurAssemblySize, recv);
                            m_iCurAssemblySize += recv;
                            break;
                        }
                        else
                        {
                            // Copies only the missing bytes; if iRemain equals recv, recv becomes
                            // 0 and the loop ends.
                            Array.Copy(recvBuffer, iRecvPoint, m_abReceiveData, m_iCurAssemblySize, iRemain);

                            iRecvPoint += iRemain;
                            recv -= iRemain;

                            m_iCurAssemblySize = 0;
                            m_iTotalAssemblySize = 0;
                            recvQueue.enqueue(m_abReceiveData);
                            
                            short MsgID = BitConverter.ToInt16(m_abReceiveData, 4);
                            int sendUserUID = BitConverter.ToInt32(m_abReceiveData, 8);
                        }
                    }
                } while (recv > 0);

                // Issues the next read only after the whole buffer has been parsed, so recvBuffer
                // is not overwritten while parsing.
                Receive(socket);
            }
            catch (ThreadInterruptedException)
            {

            }
            catch (Exception)
            {
                Shutdown(7);
            }

        }

        /// <summary>
        /// Must be called by the owner to send; it drains sendQueue, packing messages into
        /// sendBuffer and writing with blocking Send calls on the calling thread.
        /// </summary>
        public void Update()
        {
            if (isStopping || isStopped) return;

            int nUsedBuffer = 0;
            int nMsgSize = 0;
            byte[] buffer = null;

            // Stops when the queue reads empty or when Shutdown clears the flags, which may happen
            // on another thread mid-loop.
            while (isRunning && isConnected)
            {
                buffer = sendQueue.dequeue();
                if (buffer == null)
                    break;
                nMsgSize = buffer.Length;
                // For example, queued messages of 1500 and 600 bytes give 2100, so the 1500 bytes
                // are sent first and the 600 start a new batch.
                int nNextSize = nUsedBuffer + nMsgSize;
                // Uses <= so the buffer is flushed before it would be exactly full. A single
                // message larger than the buffer is sent on its own.
                if (SEND_BUFFER_SIZE <= nNextSize)
                {
                    try
                    {
                        socket.Send(sendBuffer, nUsedBuffer, SocketFlags.None);
                        
                    }
                    catch (Exception e)
                    {
                        Log(string.Format("From {0} : {1}", socket.Handle, e.Message.ToString()));
                    }
                    nUsedBuffer = 0;
                }
                // A message over 2048 bytes cannot fit in sendBuffer, so after the flush above it
                // is sent directly; one of exactly 2048 bytes still fits and is copied.
                if (SEND_BUFFER_SIZE < nMsgSize)
                {
                    try
                    {
                        socket.Send(buffer, nMsgSize, SocketFlags.None);
                    }
                    catch (Exception e)
                    {
                        Log(string.Format("From {0} : {1}", socket.Handle, e.Message.ToString()));
                    }
                    continue;
                }
                Array.Copy(buffer, 0, sendBuffer, nUsedBuffer, nMsgSize);
                nUsedBuffer += nMsgSize;
            }
            // Sends whatever is left in the buffer when the loop ends, so no queued message waits
            // for the next Update call.
            if (nUsedBuffer != 0)
            {
                try
                {
                    socket.Send(sendBuffer, nUsedBuffer, SocketFlags.None);

                }
                catch (Exception e)
                {
                    Log(string.Format("From {0} : {1}", socket.Handle, e.Message.ToString()));
                }

            }
        }

        public void Shutdown()
        {
            Shutdown(0);
        }

        /// <summary>
        /// Does nothing if the socket has not been created yet or a stop is already under way, so
        /// the disconnect delegate runs at most once per Worker.
        /// </summary>
        public void Shutdown(int nCode)
        {
            if (socket != null && isStopping == false)
            {
                // The flags are changed before the socket is closed so that Update and the receive
                // callbacks see the stop and leave.
                this.isStopping = true;
                this.isConnected = false;
                this.isRunning = false;
                try
                {
                    socket.Shutdown(SocketShutdown.Both);
                }
                catch (Exception e)
                {
                    Log(e.ToString());
                }
                socket.Close();
                shutdown.Set();
                // Setting both events releases ThreadProc whether it is still waiting for the
                // connect or already waiting for shutdown.
                connectDone.Set();
                this.isStopped = true;
                // Called on whichever thread triggered the stop, which may be a socket callback
                // thread rather than the owner's thread.
                FuncDisconned(nCode);
            }
        }
    }
    #endregion
}
#endregion Class
