/*
 * Declares the managed view of a COM dual interface for a speech control. It covers licensing and
 * connecting, speaking or recording text, pausing and stopping, listing fonts, and reading and
 * writing settings that come in Local and Global Set/Get pairs. The runtime binds it to the COM
 * object by its interface id, and calls go either through the vtable in declaration order or
 * through IDispatch by DispId. No logic lives here: every int result comes straight from the COM
 * server, which alone defines what the numbers mean.
 */
namespace LOGOX4CNTRLLib {
    using System.Runtime.InteropServices;

    /// <summary>
    /// The interface id the runtime passes to QueryInterface; it has to match the id the COM server
    /// exposes, or casting the object to this interface fails.
    /// </summary>
    [Guid("1CE80D23-AE1B-4954-9081-2AD13F47F383")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport()]
    public interface ILogox4Control {

        /// <summary>
        /// No InterfaceType attribute is given, so the runtime treats this interface as dual and
        /// lays out vtable slots in declaration order; inserting or reordering members shifts every
        /// later slot and misroutes early-bound calls.
        /// </summary>
        [DispId(1)]
        int DLLVersion();

        [DispId(2)]
        int ServerVersion();

        [DispId(3)]
        int License([In] [MarshalAs(UnmanagedType.BStr)] string License);

        [DispId(4)]
        int Initialize();

        [DispId(5)]
        int IsConnected();

        [DispId(6)]
        void Disconnect();

        [DispId(7)]
        int Speak([In] [MarshalAs(UnmanagedType.BStr)] string Text, [In] int ActionID);
        
        [DispId(8)]
        int Pause();
        
        [DispId(9)]
        int Resume();
        
        [DispId(10)]
        int Stop();

        [DispId(11)]
        int Record([In] [MarshalAs(UnmanagedType.BStr)] string FileName, [In] [MarshalAs(UnmanagedType.BStr)] string Text, [In] int ActionID);
        
        [DispId(12)]
        int IsBusy();
        
        [DispId(13)]
        int IsPaused();

        [DispId(14)]
        int GetNumberOfFonts();

        [DispId(15)]
        int FindFontAlias([In] [MarshalAs(UnmanagedType.BStr)] string AliasName);

        /// <summary>
        /// The server allocates the returned BSTR; the marshaller turns it into a managed string
        /// and releases the native one.
        /// </summary>
        [DispId(16)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetFontName([In] int nth);

        [DispId(17)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetFontAlias([In] int nth);

        [DispId(18)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetFontUUID([In] int nth);

        /// <summary>
        /// The five date and time parts come back only through the out shorts the caller supplies,
        /// separately from the int result.
        /// </summary>
        [DispId(19)]
        int GetFontDate([In] int nth, out short Day, out short Month, out short Year, out short Hour, out short Minute);

        [DispId(20)]
        int GetFontVersion([In] int nth);

        [DispId(21)]
        int GetFontFlags([In] int nth);

        [DispId(22)]
        int LoadSettings([In] [MarshalAs(UnmanagedType.BStr)] string ApplicationName);

        [DispId(23)]
        int SaveSettings([In] [MarshalAs(UnmanagedType.BStr)] string ApplicationName);

        [DispId(24)]
        int ResetLocal();

        [DispId(25)]
        int ResetGlobal();

        /// <summary>
        /// The sample rate is an int while bits and channels are shorts, so a caller holding int
        /// values must cast them down to call this.
        /// </summary>
        [DispId(26)]
        int SetAudioFormat([In] int SamplesPerSec, [In] short BitsPerSamples, [In] short Channels);

        [DispId(27)]
        int GetAudioFormat(out int SamplesPerSec, out short BitsPerSamples, out short Channels);

        [DispId(28)]
        int SetLocalFont([In] int nth);

        [DispId(29)]
        int GetLocalFont();

        [DispId(30)]
        int SetGlobalFont([In] int nth);

        [DispId(31)]
        int GetGlobalFont();

        [DispId(32)]
        int SetLocalVolume([In] int Value);

        [DispId(33)]
        int GetLocalVolume();

        [DispId(34)]
        int SetGlobalVolume([In] int Value);

        [DispId(35)]
        int GetGlobalVolume();

        [DispId(36)]
        int SetLocalPitch([In] int Value);

        [DispId(37)]
        int GetLocalPitch();

        [DispId(38)]
        int SetGlobalPitch([In] int Value);

        [DispId(39)]
        int GetGlobalPitch();

        [DispId(40)]
        int SetLocalSpeed([In] int Value);

        [DispId(41)]
        int GetLocalSpeed();

        [DispId(42)]
        int SetGlobalSpeed([In] int Value);

        [DispId(43)]
        int GetGlobalSpeed();

        [DispId(44)]
        int SetLocalIntonation([In] int Value);

        [DispId(45)]
        int GetLocalIntonation();

        [DispId(46)]
        int SetGlobalIntonation([In] int Value);

        [DispId(47)]
        int GetGlobalIntonation();

        [DispId(48)]
        int SetLocalRoughness([In] int Value);

        [DispId(49)]
        int GetLocalRoughness();

        [DispId(50)]
        int SetGlobalRoughness([In] int Value);

        [DispId(51)]
        int GetGlobalRoughness();

        [DispId(52)]
        int NotifyModeLocal();

        [DispId(53)]
        int NotifyModeGlobal();

        /// <summary>
        /// Dispatch callers find this method by id 59, not by its position, so the number has to
        /// stay what the server declares.
        /// </summary>
        [DispId(59)]
        int Skip();
    }
}
