using System;
using System.Collections.Generic;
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
        // Polls at most 500 times 10 ms apart, about five seconds, because events from Speak may
        // still arrive after it returns.
        for (int i = 0; i < 500 && c.IsBusy() != 0; i++) Thread.Sleep(10);
        Assert.Equal(0, c.IsBusy());
    }

    [Fact]
    public void InitializeConnectsAndNoLicenceKeyIsAccepted()
    {
        Logox4Control c = new Logox4ControlStandIn();
        Assert.Equal(0, c.IsConnected());
        // Speak fails with a nonzero result until Initialize has connected the control.
        Assert.NotEqual(0, c.Speak("too early", 1));
        c.Initialize();
        Assert.Equal(1, c.IsConnected());
        // License returns nonzero for any key, so no key unlocks anything.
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
        // Action 1 comes first and action 2 last. Each sentence comes before its words, and the
        // mark 7 from \mrk=7\ takes a word's place. The handlers cut offset and length out of the
        // text as passed, so the events must index into it unchanged.
        Assert.Equal(new[] { "action 42 1", "sentence Turn left.", "word Turn", "word left.",
            "sentence Then \\mrk=7\\ go on!", "word Then", "mark 7", "word go", "word on!", "action 42 2" }, got);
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
        // ha counts both words of "x y". Removing hb, whether it was never added or added once,
        // leaves ha attached, so the result is (2, 0).
        Assert.Equal((2, 0), (a, b));
    }
}
