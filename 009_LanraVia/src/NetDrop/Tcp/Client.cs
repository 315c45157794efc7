/*
 * Delivers one block of bytes to a peer over TCP: the constructor connects at once and rethrows
 * connection errors, and Send writes the data, then closes the stream.
 */
using LanraVia.Diagnose;
using System;
using System.Net;
using System.Net.Sockets;

namespace LanraVia.NetDrop.Tcp
{
    public class Client : IDisposable
    {
        private IPAddress _destIp;
        private int _port;
        private IDiagnose _diagnose;
        private TcpClient _client;
        private ReportProgressDelegate _progress;
        public Client(IPAddress destip, int port, IDiagnose diagnose, ReportProgressDelegate progress = null)
        {
            _destIp = destip;
            _port = port;
            _diagnose = diagnose;
            _progress = progress;
            Connect();
        }
        public void Dispose()
        {
            if (_client!=null)
            {
                _client.Close();
                _client = null;
            }
        }
        private void Connect()
        {
            try
            {
                _client = new TcpClient(_destIp.ToString(), _port);
            }
            catch (System.Exception e)
            {
                // Connection failures are printed and rethrown, so a Client is never constructed
                // without a connection.
                Console.WriteLine("Exception: {0}", e);
                throw;
            }
        }

        public void Send(byte[] data)
        {
            try
            {
                // Closing the stream obtained from the TcpClient also closes its connection, so
                // one instance can send only once.
                using (NetworkStream stream = _client.GetStream())
                {
                    // Blocks longer than 100000000 bytes are not written and raise no error; the
                    // stream is closed either way.
                    if (data.Length<=100000000)
                    {
                        stream.Write(data, 0, data.Length);
                        Console.WriteLine("Sent: {0}", data.Length);
                    }
                    stream.Close();
                }
            }
            catch (Exception ex)
            {
                // Errors are printed and then rethrown to the caller.
                Console.WriteLine("Tcp.Client exception: {0}", HelperX.CreateExeptionMessage(ex));
                throw;
            }        
        }
    }
}
