using System;
using System.Threading;
using LOGOX4CNTRLLib;

// Gets the speech control (its stand-in here), subscribes to its events through the interop,
// speaks a sentence and prints the events that arrive.
class Program
{
    static void Main()
    {
        Logox4Control control = new Logox4ControlStandIn();
        Console.WriteLine("DLL version {0:X}, initialize {1}, licence {2}", control.DLLVersion(), control.Initialize(), control.License("no key"));
        string text = "Speech is on. Turn right \\mrk=1\\ after the bridge.";
        control.NotifyAction += (id, value) => Console.WriteLine("action {0}: {1}", id, value);
        control.NotifyChunk += (font, chunks) => Console.WriteLine("chunk: voice {0}, {1} sentences", control.GetFontName(font), chunks);
        control.NotifySentence += (offset, length) => Console.WriteLine("sentence: {0}", text.Substring(offset, length).Trim());
        control.NotifyWord += (offset, length) => Console.WriteLine("  word: {0}", text.Substring(offset, length));
        control.NotifyMark += number => Console.WriteLine("  mark: {0}", number);
        control.Speak(text, 1);
        while (control.IsBusy() != 0) Thread.Sleep(10);
    }
}
