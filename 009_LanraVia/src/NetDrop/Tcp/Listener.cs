/*
 * Runs a background TCP server that, from construction on, accepts one client at a time on the
 * given port on all interfaces. It reads each connection until the peer closes its side,
 * collecting the bytes in memory up to a fixed limit. It then raises OnDataReceived with the
 * payload, the sender's address as text and the address itself. Dispose stops the listener and
 * clears the field, which ends the accept loop.
 */
using LanraVia.Diagnose;
using LanraVia.Geo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace LanraVia.NetDrop.Tcp
{
    public class Listener : IDisposable
    {
        private TcpListener _tcpListener;
        private int _port;
        private IDiagnose _diagnose;
        private String _myName;
        private IPAddress _returnAddress;
        /// <summary>
        /// Cap on one connection's payload; a payload that would cross it is dropped whole, not cut
        /// short.
        /// </summary>
        private const int MaxDataLength = 100000000;
        public event DataReceivedDelegate OnDataReceived;

        public Listener(int port, IDiagnose diagnose, String myname, IPAddress returnaddress)
        {
            _port = port;
            _diagnose = diagnose;
            _myName = myname;
            _returnAddress = returnaddress;
            // Listen returns at once, because accepting runs on a thread-pool task, so the port
            // may not be bound yet when the constructor returns.
            Listen();
        }
        public void Dispose()
        {
            if (_tcpListener!=null)
            {
                // Nulling the field ends the accept loop, which checks it before each accept.
                _tcpListener.Stop();
                _tcpListener = null;
            }
        }
        private void Listen()
        {
            Task.Run(async () =>
            {
                try
                {
                    _tcpListener = new TcpListener(IPAddress.Any, _port);
                    _tcpListener.Start();
                    // Clients are served one by one: the next accept starts only after the
                    // previous connection is read and closed.
                    while (_tcpListener != null)
                    {
                        Console.Write("Waiting for a connection... ");
                        using (TcpClient client = _tcpListener.AcceptTcpClient())
                        {
                            Console.WriteLine("Connected!");
                            using (NetworkStream stream = client.GetStream())
                            {
                                Byte[] bytes = new Byte[1024];
                                List<byte> recd_bytes = new List<byte>();
                                int i;
                                bool toolarge = false;
                                // Loop to receive all the data sent by the client.
                                while ((i = stream.Read(bytes, 0, bytes.Length)) != 0)
                                {
                                    // For example, with 99,999,500 bytes held, a further 1024-byte
                                    // read gives 100,000,524, which is over the limit, so reading
                                    // stops and the rest is never read.
                                    if (recd_bytes.Count + i > MaxDataLength)
                                    {
                                        toolarge = true;
                                        break;
                                    }
                                    // A short read fills only the first i slots, so Take(i) keeps
                                    // leftover bytes from an earlier read out of the payload.
                                    if (i < bytes.Length)
                                    {
                                        recd_bytes.AddRange(bytes.Take<byte>(i));
                                    }
                                    else
                                    {
                                        recd_bytes.AddRange(bytes);
                                    }
                                }
                                if (toolarge)
                                {
                                    Console.WriteLine("Received data exceeds {0} bytes, discarded.", MaxDataLength);
                                }
                                else
                                {
                                    Byte[] recd_data = recd_bytes.ToArray();
                                    Console.WriteLine(string.Format("Reveived {0} bytes.", LanraVia.Geo.Units.FormatSizeMem(recd_data.Length, Units.eSizeUnit.Bytes)));
                                    if (OnDataReceived != null)
                                    {
                                        // the peer is the one at the other end of this connection
                                        IPAddress peer = ((IPEndPoint)client.Client.RemoteEndPoint).Address;
                                        // The handler runs on the listener task, so a slow handler
                                        // delays the next client, and any exception it throws that
                                        // is not a SocketException leaves the loop and stops
                                        // listening.
                                        OnDataReceived(recd_data, peer.ToString(), peer);
                                    }
                                }
                            }
                            client.Close();
                        }
                    }
                }
                catch (SocketException e)
                {
                    Console.WriteLine("SocketException: {0}", e);
                }
                finally
                {
                    // The null check is needed because Dispose may already have cleared the field.
                    _tcpListener?.Stop();
                }
            }).ContinueWith(c =>
            {
                // The status is RanToCompletion after a normal or socket-error exit and Faulted
                // when another exception escaped.
                Console.WriteLine("Tcp.Listener stopped " + c.Status.ToString());
            });
        }
    }
}
