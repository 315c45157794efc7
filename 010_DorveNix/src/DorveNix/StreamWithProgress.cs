using LanraVia;
using LanraVia.Geo;
using System;
using System.IO;

namespace DorveNix
{
    /// <summary>
    /// Wraps a file stream and reports the share read (or the amount written) through the progress
    /// delegate as the routing file is read or saved. Readers and writers use the Stream property;
    /// Dispose closes the wrapped stream.
    /// </summary>
    public class StreamWithProgress : IDisposable
    {
        /// <summary>
        /// The wrapped stream; its position and length drive every report.
        /// </summary>
        private readonly Stream _inner;
        private readonly ReportProgressDelegate _progress;
        private readonly string _message;
        private int _lastPercent = -1;
        private long _lastReported;

        public StreamWithProgress(Stream inner, ReportProgressDelegate progress, string message)
        {
            _inner = inner;
            _progress = progress;
            _message = message;
            Stream = new ProgressStream(this);
            // Reports 0% at once, so the caller sees progress before the first read.
            _progress?.Invoke(_message, eReportStatus.Busy, 0);
        }

        public Stream Stream { get; }

        private void Report()
        {
            if (_progress == null)
                return;
            long position = _inner.Position;
            // A percentage needs a known length, so it is used only for read-only streams with a
            // non-zero length; writes and empty streams report the byte count instead.
            if (_inner.CanRead && !_inner.CanWrite && _inner.Length > 0)
            {
                // Example: position 5,000 of 20,000 gives 25.
                int percent = (int)(position * 100 / _inner.Length);
                // Reports only when the whole percent changes, so at most about 101 calls for a
                // full read.
                if (percent != _lastPercent)
                {
                    _lastPercent = percent;
                    _progress(_message, eReportStatus.Busy, percent);
                }
            }
            else if (position - _lastReported >= 1024 * 1024)
            {
                // The size message fires once per 1 MiB (1,048,576 bytes) moved since the last
                // one.
                _lastReported = position;
                _progress(_message + " " + Units.FormatSizeMem(position), eReportStatus.Busy, 0);
            }
        }

        public void Dispose()
        {
            _inner.Dispose();
        }

        private class ProgressStream : Stream
        {
            private readonly StreamWithProgress _owner;

            public ProgressStream(StreamWithProgress owner)
            {
                _owner = owner;
            }

            private Stream Inner => _owner._inner;

            public override bool CanRead => Inner.CanRead;
            public override bool CanSeek => Inner.CanSeek;
            public override bool CanWrite => Inner.CanWrite;
            public override long Length => Inner.Length;

            public override long Position
            {
                get => Inner.Position;
                set => Inner.Position = value;
            }

            public override void Flush() => Inner.Flush();

            public override int Read(byte[] buffer, int offset, int count)
            {
                int n = Inner.Read(buffer, offset, count);
                // Reports after the inner read, so the position already counts the bytes just
                // read.
                _owner.Report();
                return n;
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                Inner.Write(buffer, offset, count);
                _owner.Report();
            }

            public override long Seek(long offset, SeekOrigin origin) => Inner.Seek(offset, origin);

            public override void SetLength(long value) => Inner.SetLength(value);
        }
    }
}
