using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using LOGOX4CNTRLLib;
using Xunit;

public class ControlTests
{
    static Logox4Control NewControl()
    {
        Logox4Control c = new Logox4ControlStandIn();
        Assert.Equal(0, c.Initialize());
        return c;
    }

    static void WaitIdle(Logox4Control c)
    {
        for (int i = 0; i < 500 && c.IsBusy() != 0; i++) Thread.Sleep(10);
        Assert.Equal(0, c.IsBusy());
    }

    [Fact]
    public void InitializeConnectsAndNoLicenceKeyIsAccepted()
    {
        Logox4Control c = new Logox4ControlStandIn();
        Assert.Equal(0, c.IsConnected());
        Assert.NotEqual(0, c.Speak("too early", 1));
        c.Initialize();
        Assert.Equal(1, c.IsConnected());
        Assert.NotEqual(0, c.License("ANY-KEY-1234"));
        c.Disconnect();
        Assert.Equal(0, c.IsConnected());
    }

    [Fact]
    public void SpeakDeliversEventsThroughTheEventProvider()
    {
        var c = NewControl();
        var got = new List<string>();
        const string text = "Turn left. Then \\mrk=7\\ go on!";
        c.NotifyAction += (id, v) => got.Add("action " + id + " " + v);
        c.NotifySentence += (o, l) => got.Add("sentence " + text.Substring(o, l).Trim());
        c.NotifyWord += (o, l) => got.Add("word " + text.Substring(o, l));
        c.NotifyMark += n => got.Add("mark " + n);
        Assert.Equal(0, c.Speak(text, 42));
        WaitIdle(c);
        Assert.Equal(new[] { "action 42 1", "sentence Turn left.", "word Turn", "word left.",
            "sentence Then \\mrk=7\\ go on!", "word Then", "mark 7", "word go", "word on!", "action 42 2" }, got);
    }

    [Fact]
    public void PauseResumeStopAndSkip()
    {
        var c = NewControl();
        c.SetLocalSpeed(10);
        var words = new List<int>();
        c.NotifyWord += (o, l) => words.Add(o);
        c.Speak("one two three four five six seven eight nine ten", 1);
        Thread.Sleep(50);
        Assert.Equal(0, c.Pause());
        Assert.Equal(1, c.IsPaused());
        Thread.Sleep(100);
        int seen = words.Count;
        Thread.Sleep(300);
        Assert.Equal(seen, words.Count);
        Assert.Equal(0, c.Resume());
        Thread.Sleep(250);
        Assert.True(words.Count > seen);
        c.Stop();
        WaitIdle(c);
        Assert.True(words.Count < 10);
        words.Clear();
        c.Speak("a b c d e f g h i j. k.", 2);
        Thread.Sleep(50);
        c.Skip();
        WaitIdle(c);
        Assert.Contains(21, words);
        Assert.True(words.Count < 11);
    }

    [Fact]
    public void VoicesAndTheirSettings()
    {
        var c = NewControl();
        Assert.Equal(1, c.GetNumberOfFonts());
        Assert.Equal(0, c.FindFontAlias(c.GetFontAlias(0)));
        Assert.NotEqual(0, c.SetLocalFont(1));
        var parms = new List<int>();
        c.NotifyParam += (id, v) => parms.Add(v);
        Assert.Equal(0, c.SetLocalPitch(150));
        Assert.NotEqual(0, c.SetLocalVolume(-1));
        Assert.Equal(150, c.GetLocalPitch());
        Assert.Equal(new[] { 150 }, parms);
        c.ResetLocal();
        Assert.Equal(c.GetGlobalPitch(), c.GetLocalPitch());
        Assert.Equal(0, c.SetAudioFormat(8000, 8, 1));
        c.GetAudioFormat(out int rate, out short bits, out short ch);
        Assert.Equal((8000, (short)8, (short)1), (rate, bits, ch));
        Assert.NotEqual(0, c.SetAudioFormat(8000, 12, 1));
        string wav = Path.GetTempFileName();
        Assert.Equal(0, c.Record(wav, "hello there", 3));
        Assert.True(new FileInfo(wav).Length > 44);
        File.Delete(wav);
    }

    [Fact]
    public void SettingsSaveAndLoad()
    {
        var c = NewControl();
        c.SetLocalSpeed(180);
        Assert.Equal(0, c.SaveSettings("tests"));
        c.SetLocalSpeed(90);
        Assert.Equal(0, c.LoadSettings("tests"));
        Assert.Equal(180, c.GetLocalSpeed());
        Assert.NotEqual(0, c.LoadSettings("never saved"));
    }

    [Fact]
    public void RemovingHandlersDisconnectsOnlyThem()
    {
        var c = NewControl();
        int a = 0, b = 0;
        _ILogox4ControlEvents_NotifyWordEventHandler ha = (o, l) => a++, hb = (o, l) => b++;
        c.NotifyWord += ha;
        c.NotifyWord -= hb;           // never added: nothing changes
        c.NotifyWord += hb;
        c.NotifyWord -= hb;
        c.Speak("x y", 1);
        WaitIdle(c);
        Assert.Equal((2, 0), (a, b));
    }
}
