/*
 * Sends an ApiRequest over a raw TCP connection and wraps the open connection in a ResultReader.
 * The request is first serialized into memory so its length is known. It is then framed as a
 * 4-byte length followed by the bytes, and one 4-byte integer is read back before the reply is
 * handed over. The connection stays open. A closer action that releases it is passed to
 * ResultReader.
 */
#region

using System;
using System.IO;
using System.Net.Sockets;

#endregion

namespace Support
{
    internal class TcpTransport : IServiceClientHost
    {
        public ResultReader CreateSession(TimeSpan timeout, ApiRequest request)
        {
            byte[] requestBytes = new byte[0];
            using (MemoryStream requestStream = new MemoryStream())
            {
                request.Save(requestStream);
                requestBytes = requestStream.ToArray();
            }

            TcpClient tcpClient = new TcpClient(Host, Port);
            // Sends are limited to one second. The receive timeout is set only when the given
            // timeout is positive and not TimeSpan.MaxValue.
            tcpClient.SendTimeout = 1000;
            if (timeout.TotalMilliseconds > 0.0 && timeout != TimeSpan.MaxValue)
                tcpClient.ReceiveTimeout = (int) timeout.TotalMilliseconds;
            NetworkStream networkStream = tcpClient.GetStream();
            BinaryWriter binaryWriter = new BinaryWriter(networkStream);
            BinaryReader binaryReader = new BinaryReader(networkStream);


            // BinaryWriter writes the uint as 4 little-endian bytes, so a 300-byte request is
            // prefixed with 2C 01 00 00.
            binaryWriter.Write((uint) requestBytes.Length);
            binaryWriter.Write(requestBytes);
            binaryWriter.Flush();

            // Consumes a 4-byte integer that precedes the reply. Its value is discarded, and the
            // reply itself starts after it.
            binaryReader.ReadInt32();

            // Closes the writer, reader, stream and client in that order. None of these is closed
            // in this method.
            Action closer = () =>
                                {
                                    binaryWriter.Close();
                                    binaryReader.Close();
                                    networkStream.Close();
                                    tcpClient.Close();
                                };

            return new ResultReader(networkStream, Client, PlaybackState.Stopped, SwitchState.Off, new Action[] { closer });
        }

        public TcpTransport()
        {
        }
        #region Properties

        public string Host { get; set; }

        public int Port { get; set; }

        public CalculationDispatcher Client { get; set; }

        #endregion
    }
}
