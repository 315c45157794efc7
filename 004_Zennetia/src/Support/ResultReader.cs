using System;
using System.IO;

namespace Support
{
    /// <summary>
    /// The answer of the routing server as a stream. Its form is told by its first byte - '&lt;'
    /// XML, '{' JSON, anything else the binary matrix form - unless the transport already knows
    /// it. Closing it runs the transport's closers (socket, file).
    /// </summary>
    internal class ResultReader : Stream
    {
        private readonly Stream inner;
        private readonly Action[] closers;
        private readonly CalculationDispatcher client;
        private PlaybackState format;
        private bool formatKnown;
        private int pushedBack = -1;
        private bool closed;

        internal ResultReader(Stream inner, CalculationDispatcher client, PlaybackState format, SwitchState candidates, Action[] closers)
        {
            this.inner = inner;
            this.client = client;
            this.format = format;
            this.CandidatesState = candidates;
            this.closers = closers ?? new Action[0];
        }

        internal CalculationDispatcher Client
        {
            get { return client; }
        }

        /// <summary>Whether route candidates follow the answer.</summary>
        internal SwitchState CandidatesState { get; set; }

        /// <summary>The network the candidates belong to, when sent.</summary>
        internal Guid? NetworkId { get; set; }

        /// <summary>The form of the answer.</summary>
        internal PlaybackState Format
        {
            get
            {
                if (!formatKnown)
                {
                    formatKnown = true;
                    pushedBack = inner.ReadByte();
                    if (pushedBack == '<' || pushedBack == 0xEF)
                    {
                        format = PlaybackState.Stopped;
                    }
                    else if (pushedBack == '{' || pushedBack == '[')
                    {
                        format = PlaybackState.Playing;
                    }
                    else if (pushedBack >= 0)
                    {
                        format = PlaybackState.Paused;
                    }
                }
                return format;
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (count == 0)
            {
                return 0;
            }
            if (!formatKnown)
            {
                // Reading before asking the form still keeps the first byte.
                PlaybackState known = Format;
            }
            if (pushedBack >= 0)
            {
                // The byte read to tell the form comes first; a read may return fewer bytes than
                // asked for.
                buffer[offset] = (byte)pushedBack;
                pushedBack = -1;
                return 1;
            }
            return inner.Read(buffer, offset, count);
        }

        public override bool CanRead { get { return true; } }

        public override bool CanSeek { get { return inner.CanSeek && pushedBack < 0; } }

        public override bool CanWrite { get { return false; } }

        public override long Length { get { return inner.Length; } }

        public override long Position
        {
            get { return inner.Position - (pushedBack >= 0 ? 1 : 0); }
            set
            {
                pushedBack = -1;
                inner.Position = value;
            }
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            pushedBack = -1;
            return inner.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !closed)
            {
                closed = true;
                foreach (Action closer in closers)
                {
                    closer();
                }
                inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
