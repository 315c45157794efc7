// Stand-in for the Logox4 speech ActiveX control (the COM server behind Logox4ControlClass), which
// can't exist here: no COM, no Windows, no speech engine. It keeps its settings in memory, has one
// voice, and speaks on a worker thread by walking the text word by word, firing the control's
// events through the connection point that the interop's _ILogox4ControlEvents_EventProvider
// advises. Record writes a silent WAV file of the spoken length in the current audio format.
namespace LOGOX4CNTRLLib {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices.ComTypes;
    using System.Text.RegularExpressions;
    using System.Threading;

    public class Logox4ControlStandIn : Logox4Control, IConnectionPointContainer, IConnectionPoint {
        public const int OK = 0, ERROR = -1, NOT_INITIALIZED = -2, BAD_ARGUMENT = -3, NOT_LICENSED = -4;
        public const int PARAM_VOLUME = 1, PARAM_PITCH = 2, PARAM_SPEED = 3, PARAM_INTONATION = 4, PARAM_ROUGHNESS = 5, PARAM_FONT = 6;
        const int DEFAULT_VOLUME = 100, DEFAULT_PITCH = 100, DEFAULT_SPEED = 100, DEFAULT_INTONATION = 100, DEFAULT_ROUGHNESS = 0;

        static readonly int[] globals = { 0, DEFAULT_VOLUME, DEFAULT_PITCH, DEFAULT_SPEED, DEFAULT_INTONATION, DEFAULT_ROUGHNESS, 0 };
        static readonly Dictionary<string, int[]> savedSettings = new Dictionary<string, int[]>();
        readonly int[] locals = (int[])globals.Clone();
        readonly _ILogox4ControlEvents_EventProvider events;
        readonly Dictionary<int, _ILogox4ControlEvents> sinks = new Dictionary<int, _ILogox4ControlEvents>();
        readonly Queue<KeyValuePair<string, int>> queue = new Queue<KeyValuePair<string, int>>();
        readonly object gate = new object();
        int nextCookie = 1, samplesPerSec = 22050;
        short bitsPerSample = 16, channels = 1;
        bool initialized, busy, paused, stop, skip, notifyGlobal;
        Thread worker;

        public Logox4ControlStandIn() { events = new _ILogox4ControlEvents_EventProvider(this); }

        public int DLLVersion() => 0x0400;
        public int ServerVersion() => 0x0400;
        // No key is valid: the licence check stays in force and the control runs unlicensed.
        public int License(string License) => NOT_LICENSED;
        public int Initialize() { initialized = true; return OK; }
        public int IsConnected() => initialized ? 1 : 0;
        public void Disconnect() { Stop(); initialized = false; }

        public int Speak(string Text, int ActionID) {
            if (!initialized) return NOT_INITIALIZED;
            if (Text == null) return BAD_ARGUMENT;
            lock (gate) {
                queue.Enqueue(new KeyValuePair<string, int>(Text, ActionID));
                busy = true;
                if (worker == null) { worker = new Thread(Run) { IsBackground = true }; worker.Start(); }
                Monitor.PulseAll(gate);
            }
            return OK;
        }

        public int Record(string FileName, string Text, int ActionID) {
            if (!initialized) return NOT_INITIALIZED;
            if (string.IsNullOrEmpty(FileName) || Text == null) return BAD_ARGUMENT;
            int words = Talk(Text, ActionID, false);
            int bytes = samplesPerSec * channels * (bitsPerSample / 8) * words * 300 / 1000 * 100 / Speed;
            using (var w = new BinaryWriter(File.Create(FileName))) {
                w.Write("RIFF".ToCharArray()); w.Write(36 + bytes); w.Write("WAVEfmt ".ToCharArray());
                w.Write(16); w.Write((short)1); w.Write(channels); w.Write(samplesPerSec);
                w.Write(samplesPerSec * channels * bitsPerSample / 8); w.Write((short)(channels * bitsPerSample / 8)); w.Write(bitsPerSample);
                w.Write("data".ToCharArray()); w.Write(bytes); w.Write(new byte[bytes]);
            }
            return OK;
        }

        public int Pause() { lock (gate) { if (!busy) return ERROR; paused = true; } return OK; }
        public int Resume() { lock (gate) { if (!paused) return ERROR; paused = false; Monitor.PulseAll(gate); } return OK; }
        public int Stop() { lock (gate) { queue.Clear(); stop = busy; paused = false; Monitor.PulseAll(gate); } return OK; }
        public int Skip() { lock (gate) { if (!busy) return ERROR; skip = true; Monitor.PulseAll(gate); } return OK; }
        public int IsBusy() { lock (gate) return busy ? 1 : 0; }
        public int IsPaused() { lock (gate) return paused ? 1 : 0; }

        // The one voice.
        public int GetNumberOfFonts() => 1;
        public int FindFontAlias(string AliasName) => string.Equals(AliasName, GetFontAlias(0), StringComparison.OrdinalIgnoreCase) ? 0 : ERROR;
        public string GetFontName(int nth) => nth == 0 ? "Stand-in voice" : null;
        public string GetFontAlias(int nth) => nth == 0 ? "standin" : null;
        public string GetFontUUID(int nth) => nth == 0 ? "00000000-0000-0000-0000-000000000000" : null;
        public int GetFontDate(int nth, out short Day, out short Month, out short Year, out short Hour, out short Minute) {
            Day = 1; Month = 1; Year = 2000; Hour = 0; Minute = 0;
            return nth == 0 ? OK : BAD_ARGUMENT;
        }
        public int GetFontVersion(int nth) => nth == 0 ? 0x0100 : BAD_ARGUMENT;
        public int GetFontFlags(int nth) => nth == 0 ? 0 : BAD_ARGUMENT;

        public int LoadSettings(string ApplicationName) {
            lock (savedSettings) {
                if (ApplicationName == null || !savedSettings.TryGetValue(ApplicationName, out int[] saved)) return ERROR;
                saved.CopyTo(locals, 0);
            }
            return OK;
        }
        public int SaveSettings(string ApplicationName) {
            if (ApplicationName == null) return BAD_ARGUMENT;
            lock (savedSettings) savedSettings[ApplicationName] = (int[])locals.Clone();
            return OK;
        }
        public int ResetLocal() { globals.CopyTo(locals, 0); return OK; }
        public int ResetGlobal() {
            lock (globals) { globals[PARAM_VOLUME] = DEFAULT_VOLUME; globals[PARAM_PITCH] = DEFAULT_PITCH; globals[PARAM_SPEED] = DEFAULT_SPEED; globals[PARAM_INTONATION] = DEFAULT_INTONATION; globals[PARAM_ROUGHNESS] = DEFAULT_ROUGHNESS; globals[PARAM_FONT] = 0; }
            return OK;
        }
        public int SetAudioFormat(int SamplesPerSec, short BitsPerSamples, short Channels) {
            if (SamplesPerSec <= 0 || (BitsPerSamples != 8 && BitsPerSamples != 16) || Channels < 1 || Channels > 2) return BAD_ARGUMENT;
            samplesPerSec = SamplesPerSec; bitsPerSample = BitsPerSamples; channels = Channels;
            return OK;
        }
        public int GetAudioFormat(out int SamplesPerSec, out short BitsPerSamples, out short Channels) {
            SamplesPerSec = samplesPerSec; BitsPerSamples = bitsPerSample; Channels = channels;
            return OK;
        }

        int Set(int[] table, int param, int value, int max) {
            if (value < 0 || value > max) return BAD_ARGUMENT;
            table[param] = value;
            if (table == locals || !notifyGlobal) Raise(s => s.NotifyParam(param, value));
            return OK;
        }
        int Speed => Math.Max(1, locals[PARAM_SPEED]);
        public int SetLocalFont(int nth) => Set(locals, PARAM_FONT, nth, GetNumberOfFonts() - 1);
        public int GetLocalFont() => locals[PARAM_FONT];
        public int SetGlobalFont(int nth) => Set(globals, PARAM_FONT, nth, GetNumberOfFonts() - 1);
        public int GetGlobalFont() => globals[PARAM_FONT];
        public int SetLocalVolume(int Value) => Set(locals, PARAM_VOLUME, Value, 200);
        public int GetLocalVolume() => locals[PARAM_VOLUME];
        public int SetGlobalVolume(int Value) => Set(globals, PARAM_VOLUME, Value, 200);
        public int GetGlobalVolume() => globals[PARAM_VOLUME];
        public int SetLocalPitch(int Value) => Set(locals, PARAM_PITCH, Value, 400);
        public int GetLocalPitch() => locals[PARAM_PITCH];
        public int SetGlobalPitch(int Value) => Set(globals, PARAM_PITCH, Value, 400);
        public int GetGlobalPitch() => globals[PARAM_PITCH];
        public int SetLocalSpeed(int Value) => Set(locals, PARAM_SPEED, Value, 400);
        public int GetLocalSpeed() => locals[PARAM_SPEED];
        public int SetGlobalSpeed(int Value) => Set(globals, PARAM_SPEED, Value, 400);
        public int GetGlobalSpeed() => globals[PARAM_SPEED];
        public int SetLocalIntonation(int Value) => Set(locals, PARAM_INTONATION, Value, 200);
        public int GetLocalIntonation() => locals[PARAM_INTONATION];
        public int SetGlobalIntonation(int Value) => Set(globals, PARAM_INTONATION, Value, 200);
        public int GetGlobalIntonation() => globals[PARAM_INTONATION];
        public int SetLocalRoughness(int Value) => Set(locals, PARAM_ROUGHNESS, Value, 100);
        public int GetLocalRoughness() => locals[PARAM_ROUGHNESS];
        public int SetGlobalRoughness(int Value) => Set(globals, PARAM_ROUGHNESS, Value, 100);
        public int GetGlobalRoughness() => globals[PARAM_ROUGHNESS];
        // Which changes raise NotifyParam: those of this control only, or the global ones too; returns the mode before.
        public int NotifyModeLocal() { int was = notifyGlobal ? 1 : 0; notifyGlobal = false; return was; }
        public int NotifyModeGlobal() { int was = notifyGlobal ? 1 : 0; notifyGlobal = true; return was; }

        void Run() {
            while (true) {
                KeyValuePair<string, int> job;
                lock (gate) {
                    while (queue.Count == 0) { busy = false; stop = false; Monitor.Wait(gate); }
                    job = queue.Dequeue();
                }
                Talk(job.Key, job.Value, true);
            }
        }

        // Walks the text: sentences, words and \mrk=N\ marks, firing the events; paced only when live.
        int Talk(string text, int actionId, bool live) {
            Raise(s => s.NotifyAction(actionId, 1));
            var sentences = Regex.Matches(text, @"[^.!?]+[.!?]*");
            Raise(s => s.NotifyChunk(locals[PARAM_FONT], sentences.Count));
            int words = 0;
            foreach (Match sentence in sentences) {
                if (sentence.Value.Trim().Length == 0) continue;
                Raise(s => s.NotifySentence(sentence.Index, sentence.Length));
                foreach (Match m in Regex.Matches(sentence.Value, @"\\mrk=(\d+)\\|[^\s\\]+")) {
                    if (live) {
                        lock (gate) {
                            while (paused) Monitor.Wait(gate);
                            if (stop) { Raise(s => s.NotifyAction(actionId, 0)); return words; }
                            if (skip) { skip = false; break; }
                        }
                    }
                    if (m.Groups[1].Success) { Raise(s => s.NotifyMark(int.Parse(m.Groups[1].Value))); continue; }
                    words++;
                    int viseme = Array.IndexOf("aeiou".ToCharArray(), char.ToLowerInvariant(m.Value[0])) + 1;
                    Raise(s => s.NotifyWord(sentence.Index + m.Index, m.Length));
                    Raise(s => s.NotifyViseme(viseme));
                    Raise(s => s.NotifyMouth(viseme * locals[PARAM_VOLUME] / 100, m.Length * locals[PARAM_PITCH] / 100));
                    if (live) Thread.Sleep(20 * 100 / Speed);
                }
            }
            Raise(s => s.NotifyAction(actionId, 2));
            return words;
        }

        void Raise(Action<_ILogox4ControlEvents> call) {
            _ILogox4ControlEvents[] targets;
            lock (sinks) targets = new List<_ILogox4ControlEvents>(sinks.Values).ToArray();
            foreach (var sink in targets) call(sink);
        }

        // The connection point of _ILogox4ControlEvents, as the event provider finds and advises it.
        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) { throw new NotImplementedException(); }
        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP) {
            if (riid != typeof(_ILogox4ControlEvents).GUID) throw new ArgumentException("No connection point for " + riid);
            ppCP = this;
        }
        public void GetConnectionInterface(out Guid pIID) { pIID = typeof(_ILogox4ControlEvents).GUID; }
        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) { ppCPC = this; }
        public void Advise(object pUnkSink, out int pdwCookie) {
            lock (sinks) { pdwCookie = nextCookie++; sinks.Add(pdwCookie, (_ILogox4ControlEvents)pUnkSink); }
        }
        public void Unadvise(int dwCookie) { lock (sinks) sinks.Remove(dwCookie); }
        public void EnumConnections(out IEnumConnections ppEnum) { throw new NotImplementedException(); }

        // The events of the coclass interface go through the interop's own event provider, as the runtime routes them for the COM class.
        _ILogox4ControlEvents_Event Events => events;
        public event _ILogox4ControlEvents_NotifyActionEventHandler NotifyAction { add { Events.NotifyAction += value; } remove { Events.NotifyAction -= value; } }
        public event _ILogox4ControlEvents_NotifyMarkEventHandler NotifyMark { add { Events.NotifyMark += value; } remove { Events.NotifyMark -= value; } }
        public event _ILogox4ControlEvents_NotifyChunkEventHandler NotifyChunk { add { Events.NotifyChunk += value; } remove { Events.NotifyChunk -= value; } }
        public event _ILogox4ControlEvents_NotifyParamEventHandler NotifyParam { add { Events.NotifyParam += value; } remove { Events.NotifyParam -= value; } }
        public event _ILogox4ControlEvents_NotifySentenceEventHandler NotifySentence { add { Events.NotifySentence += value; } remove { Events.NotifySentence -= value; } }
        public event _ILogox4ControlEvents_NotifyWordEventHandler NotifyWord { add { Events.NotifyWord += value; } remove { Events.NotifyWord -= value; } }
        public event _ILogox4ControlEvents_NotifyMouthEventHandler NotifyMouth { add { Events.NotifyMouth += value; } remove { Events.NotifyMouth -= value; } }
        public event _ILogox4ControlEvents_NotifyVisemeEventHandler NotifyViseme { add { Events.NotifyViseme += value; } remove { Events.NotifyViseme -= value; } }
    }
}
