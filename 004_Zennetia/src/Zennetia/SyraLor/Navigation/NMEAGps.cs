/*
 * Reads NMEA text on a background thread from a serial port, a native serial stream, any Stream,
 * or a StreamReader used for timed replay. Each line goes to NmeaParser.ParseSentence with
 * NMEAStats as the callback, and NMEAStats updates the shared fix, location, speed and heading
 * fields. Update is raised after new data, and Position copies those fields into a snapshot.
 * PowerUp starts the thread and PowerDown stops it through the shared stop and worker fields. A
 * reader thread ends once worker points to a newer thread.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using System.IO;
using System.Threading;
using System.Globalization;
using Zennetia.SyraLor.Repositories;
using Support;

namespace Zennetia.SyraLor.Navigation
{
    public class NMEAGps : IGps, IDisposable
    {
        private SerialPort sp;
        private DateTime timeStamp;
        private bool hasFix;
        /// <summary>
        /// Counts valid sentences still to be skipped before position data is accepted. Example: 1
        /// means one valid sentence is counted and ignored first.
        /// </summary>
        private int fixCount;
        private LatLon location;
        private double speed;
        private double heading;
        private GpsQuality _quality;
        public TextWriter Trace;
        private Action<Exception> GPSExceptionEvent;
        private EventHandler UpdateEvent;

        /// <summary>
        /// Read timeout in milliseconds applied to serial ports and streams that support timeouts.
        /// </summary>
        const int Timeout = 10000;

        private int powerTime;
        /// <summary>
        /// Raised by each NMEAStats call, so a change shows that a parsed line reached the fix
        /// handler.
        /// </summary>
        private int messageSequence;

        /// <summary>
        /// Stream.Null acts as a sentinel: PowerUp then picks the line-based ReadingThread instead
        /// of the streaming reader.
        /// </summary>
        Stream stream = Stream.Null;

        /// <summary>
        /// Milliseconds ReadingThread waits between cycles; the speedup constructor divides it, so
        /// a speedup of 4 gives 250 ms and 0 throws DivideByZeroException.
        /// </summary>
        private int cycleTime = 1000;

        public NMEAGps(SerialPort sp)
        {
            this.sp = sp;
            hasFix = false;
            fixCount = 1;
            PowerUp();
        }

        public NMEAGps(string portName, int baudRate)
        {
            // The port is set to 8 data bits, no parity and one stop bit, and is stored as the
            // stream so PowerUp starts the streaming reader.
            NativeSerialPort ss = new NativeSerialPort(portName, (uint)baudRate, Parity.None, 8, StopBits.One);
            this.sp = null;
            this.stream = ss;
            hasFix = false;
            fixCount = 1;
            PowerUp();
        }

        public NMEAGps(Stream s)
        {
            this.sp = null;
            this.stream = s;
            hasFix = false;
            fixCount = 1;
            PowerUp();
        }

        /// <summary>
        /// Here stream stays Stream.Null, so PowerUp replays lines through ReadingThread at
        /// cycleTime pace.
        /// </summary>
        public NMEAGps(StreamReader input)
        {
            hasFix = false;
            fixCount = 1;
            this.input = input;
            PowerUp();
        }

        public NMEAGps(StreamReader input, int speedup)
        {
            hasFix = false;
            fixCount = 1;
            this.input = input;
            this.cycleTime /= speedup;
            PowerUp();
        }

        /// <summary>
        /// Usable only with the SerialPort constructor; the other constructors leave sp null, and
        /// then this getter throws NullReferenceException.
        /// </summary>
        public string PortName { get { return sp.PortName; } }

        /// <summary>
        /// Starts true so PoweredUp reports false until the first PowerUp.
        /// </summary>
        private volatile bool stop = true;

        /// <summary>
        /// The reader thread started by the latest PowerUp; older threads end when they see it changed.
        /// </summary>
        private volatile Thread worker;

        /// <summary>
        /// Repeated calls while running return at once; the lock keeps PowerUp and PowerDown from
        /// interleaving.
        /// </summary>
        public void PowerUp()
        {
            lock (this)
            {
                if (PoweredUp)
                    return;
                if (sp != null)
                {
                    if (!sp.IsOpen)
                        sp.Open();
                    sp.ReadTimeout = Timeout;
                    stream = sp.BaseStream;
                }
                // Timeouts matter only in stream mode; replay from a StreamReader never blocks on
                // a device.
                if (input == StreamReader.Null)
                {
                    if (stream as NativeSerialPort != null)
                    {
                        (stream as NativeSerialPort).GetInterface();
                        (stream as NativeSerialPort).ReadTimeout = Timeout;
                    }
                    else if (stream.CanTimeout)
                        stream.ReadTimeout = Timeout;
                }
                Thread thread = GBThread.CreateThread(stream == Stream.Null ? new ThreadStart(ReadingThread) : new ThreadStart(ReadStreamingThread), Repository.CurrentThreadRepository, "NMEAGps Thread", ThreadPriority.Normal);
                // Worker is replaced before stop is cleared so a thread left from an earlier
                // PowerUp exits on the worker check even though stop is false again.
                worker = thread;
                stop = false;
                // Fix mode is assumed 3D on start; InterruptFix lowers it to FixNone on an invalid
                // sentence.
                _quality.Mode = GpsFixType.FixType3d;
                thread.Start();
            }
        }

        /// <summary>
        /// A plain Stream from the Stream constructor is not closed here, and any error while
        /// closing is swallowed.
        /// </summary>
        public void PowerDown()
        {
            lock (this)
            {
                stop = true;
                try
                {
                    if (sp != null)
                    {
                        // Reset so a later PowerUp takes the reopened port's BaseStream.
                        stream = Stream.Null;
                        sp.Close();
                    }
                    else if (stream as NativeSerialPort != null)
                        (stream as NativeSerialPort).Close();
                }
                catch
                {
                }
            }
        }

        public bool PoweredUp { get { return !stop; } }

        private void ReadStreamingThread()
        {
            if (stream == Stream.Null)
            {
                ReadingThread();
                return;
            }
            try
            {
                // Reads one ASCII character at a time so the stop and worker checks run between
                // characters.
                BinaryReader reader = new BinaryReader(stream, System.Text.Encoding.ASCII);
                while (!stop && Thread.CurrentThread == worker)
                {
                    StringBuilder sb = new StringBuilder();
                    char c = reader.ReadChar();
                    // Collects characters up to '\n' and drops '\r', so "$X,1\r\n" yields "$X,1".
                    while (c != '\n' && !stop && Thread.CurrentThread == worker)
                    {
                        if (c != '\r')
                            sb.Append(c);
                        c = reader.ReadChar();
                    }
                    string line = sb.ToString();
                    // Trace failures are swallowed so logging never ends reading.
                    if (Trace != null)
                    {
                        try
                        {
                            Trace.WriteLine(line);
                            Trace.Flush();
                        }
                        catch { }
                    }
                    // Update fires only when ParseSentence reached NMEAStats, detected by
                    // messageSequence growing past this snapshot.
                    int seqno = messageSequence;
                    NmeaParser.ParseSentence(line, NMEAStats, ref _quality);
                    if (messageSequence > seqno && UpdateEvent != null)
                    {
                        // Copied to a local so an unsubscribe between check and call cannot leave
                        // a null delegate.
                        EventHandler evt = UpdateEvent;
                        if (evt != null)
                            evt(this, null);
                    }
                }
            }
            catch (Exception readError) // the second powerup shouldn't throw exceptions, but we just to make sure we don't destroy gb altogether
            {
                // Errors after PowerDown, or on a thread already replaced, are ignored.
                if (stop || Thread.CurrentThread != worker)
                    return;
                // A plain stream that has ended cannot be read again, so reading stops.
                if (readError is EndOfStreamException && sp == null && stream as NativeSerialPort == null)
                {
                    PowerDown();
                    return;
                }
                // Any other read error restarts: PowerDown closes the port and PowerUp reopens it
                // on a new thread, and then this thread ends. Errors from that restart go to
                // GPSException subscribers.
                PowerDown();
                try
                {
                    PowerUp();
                }
                catch (Exception ex)
                {
                    Action<Exception> handler = GPSExceptionEvent;
                    if (handler != null)
                        handler(ex);
                }
            }
        }

        /// <summary>
        /// Lock-free subscription: CompareExchange swaps in the combined delegate only if no other
        /// thread changed it meanwhile, else it retries.
        /// </summary>
        public event Action<Exception> GPSException
        {
            add
            {
                Action<Exception> origValue;
                Action<Exception> compareValue = GPSExceptionEvent;
                do
                {
                    origValue = compareValue;
                    Action<Exception> newValue = (Action<Exception>)Delegate.Combine(origValue, value);
                    compareValue = System.Threading.Interlocked.CompareExchange(ref GPSExceptionEvent, newValue, origValue);
                } while (compareValue != origValue);
            }
            remove
            {
                Action<Exception> origValue;
                Action<Exception> compareValue = GPSExceptionEvent;
                do
                {
                    origValue = compareValue;
                    Action<Exception> newValue = (Action<Exception>)Delegate.Remove(origValue, value);
                    compareValue = System.Threading.Interlocked.CompareExchange(ref GPSExceptionEvent, newValue, origValue);
                } while (compareValue != origValue);
            }
        }
        public event EventHandler Update
        {
            add
            {
                EventHandler origValue;
                EventHandler compareValue = UpdateEvent;
                do
                {
                    origValue = compareValue;
                    EventHandler newValue = (EventHandler)Delegate.Combine(origValue, value);
                    compareValue = System.Threading.Interlocked.CompareExchange(ref UpdateEvent, newValue, origValue);
                } while (compareValue != origValue);
            }
            remove
            {
                EventHandler origValue;
                EventHandler compareValue = UpdateEvent;
                do
                {
                    origValue = compareValue;
                    EventHandler newValue = (EventHandler)Delegate.Remove(origValue, value);
                    compareValue = System.Threading.Interlocked.CompareExchange(ref UpdateEvent, newValue, origValue);
                } while (compareValue != origValue);
            }
        }
        /// <summary>
        /// Non-null only when one of the StreamReader constructors set it.
        /// </summary>
        private StreamReader input = StreamReader.Null;
        /// <summary>
        /// Each cycle parses lines until one matches DetailLevel.Lowest or input ends, raises
        /// Update, then sleeps. The matching line is still parsed. At end of input each cycle reads
        /// nothing yet still raises Update with unchanged data until Replay rewinds.
        /// </summary>
        private void ReadingThread()
        {
            while (!stop && Thread.CurrentThread == worker)
            {
                bool done = false;
                while (!done)
                {
                    string line = input.ReadLine();
                    if (line != null)
                    {
                        if (NmeaParser.IsSentenceOfType(line, DetailLevel.Lowest))
                            done = true;
                        NmeaParser.ParseSentence(line, NMEAStats, ref _quality);
                    }
                    else
                        done = true;

                }
                EventHandler evt = UpdateEvent;
                if (evt != null)
                    evt(this, null);
                Thread.Sleep(cycleTime);
            }
        }

        /// <summary>
        /// Parts holds the split sentence fields: 1 and 9 give the timestamp, 2 validity, 3 to 6
        /// coordinates, 7 speed and 8 heading. The return value is false only for an invalid
        /// sentence.
        /// </summary>
        private bool NMEAStats(string[] parts)
        {
            messageSequence++;
            powerTime = Environment.TickCount;
            timeStamp = NmeaParser.ParseTimestamp(parts[1], parts[9]);
            if (NmeaParser.ParseValidity(parts[2]) == NmeaParser.ValidityStatus.Invalid)
            {
                YesFix(false);
                InterruptFix();
                return false;
            }
            // After start or an interruption the first valid sentence only updates the timestamp;
            // location and speed change from the next one on.
            if (fixCount > 0)
            {
                fixCount--;
                return true;
            }
            hasFix = true;
            location = NmeaParser.ParseCoordinates(parts[3], parts[4], parts[5], parts[6]);
            try
            {
                speed = double.Parse(parts[7], NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat);
                // Heading is kept only above SpeedThreshold. Example: speed 1.5 leaves heading
                // unchanged and sets fixCount to 1, so the next valid sentence is skipped. A parse
                // failure keeps the earlier values.
                if (speed > SpeedThreshold)
                    heading = double.Parse(parts[8], CultureInfo.InvariantCulture.NumberFormat);
                else
                    fixCount = 1;
            }
            catch { }
            YesFix(true);
            return true;

        }

        private bool HasFix()
        {
            return hasFix;
        }

        private void InterruptFix()
        {
            fixCount = 1;
            hasFix = false;
            _quality.Mode = GpsFixType.FixNone;
        }

        public double SpeedThreshold = 2;

        private void YesFix(bool hasFix)
        {
        }

        /// <summary>
        /// Builds a new snapshot on each call, stamped with messageSequence, with speed in knots
        /// and quality flags always marking mode and the three DOP values.
        /// </summary>
        public Position Position
        {
            get
            {
                Position position = new Position(messageSequence);
                lock (Lock)
                {
                    position.TickCount = powerTime;
                    position.heading = heading;
                    position.location = location;
                    position.quality = _quality;
                    position.quality.indicators = GpsQualityIndicators.Mode | GpsQualityIndicators.hdop | GpsQualityIndicators.pdop | GpsQualityIndicators.vdop;
                    position.speed = speed;
                    position.time = timeStamp;
                    position.units = SpeedUnit.Knots;
                }

                return position;
            }
        }

        private object Lock = new object();
        /// <summary>
        /// Rewinds the replay input and drops buffered text so ReadingThread starts again from the
        /// first line; the base stream must support seeking.
        /// </summary>
        public void Replay()
        {
            input.BaseStream.Seek(0, SeekOrigin.Begin);
            input.DiscardBufferedData();
        }

        /// <summary>
        /// Disposal only stops reading through PowerDown; suppressing finalization avoids a second
        /// PowerDown from the finalizer.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool fromDispose)
        {
            PowerDown();
        }

        ~NMEAGps()
        {
            Dispose(false);
        }
    }
}
