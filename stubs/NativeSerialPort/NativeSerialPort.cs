// Stand-in for NativeSerialPort, the native serial-port device stream that NMEAGps reads its
// NMEA sentences from (Zennetia/SyraLor/Navigation/NMEAGps.cs). There is no GPS receiver here:
// the port name is the path of a file holding NMEA sentences (a recorded log, or a file another
// program appends to). Reading goes on from where the last open of the same port stopped; at the
// end of the data a read waits up to ReadTimeout for more and then fails with a TimeoutException,
// as a silent serial port does.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace Support
{
    internal class NativeSerialPort : Stream
    {
        // Where each port's reading stopped, so a reopened port carries on like a live device.
        private static readonly Dictionary<string, long> positions = new Dictionary<string, long>();

        private readonly string portName;
        private readonly uint baudRate;
        private FileStream file;
        private int readTimeout = Timeout.Infinite;

        public NativeSerialPort(string portName, uint baudRate, Parity parity, int dataBits, StopBits stopBits)
        {
            if (string.IsNullOrEmpty(portName))
            {
                throw new ArgumentException("No port name given", "portName");
            }
            this.portName = portName;
            this.baudRate = baudRate;
        }

        /// <summary>Opens the device; here, the sentence file named by the port.</summary>
        public void GetInterface()
        {
            lock (positions)
            {
                if (file != null)
                {
                    return;
                }
                if (!File.Exists(portName))
                {
                    throw new IOException("The port '" + portName + "' does not exist.");
                }
                file = new FileStream(portName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                long position;
                if (positions.TryGetValue(portName, out position) && position <= file.Length)
                {
                    file.Position = position;
                }
            }
        }

        public override int ReadTimeout
        {
            get { return readTimeout; }
            set { readTimeout = value; }
        }

        public override bool CanTimeout
        {
            get { return true; }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            FileStream f = file;
            if (f == null)
            {
                throw new InvalidOperationException("The port is closed.");
            }
            int waited = 0;
            while (true)
            {
                int n = f.Read(buffer, offset, count);
                if (n > 0)
                {
                    lock (positions)
                    {
                        positions[portName] = f.Position;
                    }
                    return n;
                }
                if (readTimeout != Timeout.Infinite && waited >= readTimeout)
                {
                    throw new TimeoutException("The operation has timed out.");
                }
                Thread.Sleep(50);
                waited += 50;
                if (file == null)
                {
                    throw new InvalidOperationException("The port is closed.");
                }
            }
        }

        public override void Close()
        {
            lock (positions)
            {
                if (file != null)
                {
                    file.Dispose();
                    file = null;
                }
            }
            base.Close();
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }
    }
}
