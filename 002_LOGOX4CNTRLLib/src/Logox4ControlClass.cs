/*
 * Defines the creatable COM class behind the speech control and the managed interfaces it answers
 * to. Constructing it with new makes the runtime create the COM object from the class Guid. Each
 * method is an extern stub whose body the runtime supplies by forwarding the call to that object.
 * ComSourceInterfaces names the event source, and the class also lists _ILogox4ControlEvents_Event
 * alongside the two control interfaces. Each DispId copies the one on the matching ILogox4Control
 * member, so late-bound calls reach the same server method whichever type they start from.
 */
namespace LOGOX4CNTRLLib {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport()]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [Guid("6EA57892-A6FC-495A-85EA-43A6FC5BDCBC")]
    [ComSourceInterfaces("LOGOX4CNTRLLib._ILogox4ControlEvents\0\0")]
    [ClassInterface(ClassInterfaceType.None)]
    public partial class Logox4ControlClass : ILogox4Control, Logox4Control, _ILogox4ControlEvents_Event {

        /// <summary>
        /// InternalCall with extern and no body: the runtime routes the call to the wrapped COM
        /// object. Because PreserveSig is not set, the int is the server's retval and a failing
        /// HRESULT is raised as a COMException instead of being returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        public virtual extern int DLLVersion();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        public virtual extern int ServerVersion();

        /// <summary>
        /// The license text crosses as a BSTR; the int the server returns is handed to the caller
        /// unchanged and is not checked in managed code.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        public virtual extern int License([In] [MarshalAs(UnmanagedType.BStr)] string License);

        /// <summary>
        /// Nothing in this class enforces an order of calls; whether License or Initialize must
        /// come first is decided by the server.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        public virtual extern int Initialize();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        public virtual extern int IsConnected();

        /// <summary>
        /// Returns void, so unlike its neighbours it gives the caller no result value; a failure
        /// can only show up as an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        public virtual extern void Disconnect();

        /// <summary>
        /// Text and ActionID are passed as given; this class keeps no record of the id or of what
        /// is being spoken.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        public virtual extern int Speak([In] [MarshalAs(UnmanagedType.BStr)] string Text, [In] int ActionID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        public virtual extern int Pause();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        public virtual extern int Resume();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        public virtual extern int Stop();

        /// <summary>
        /// Two BSTRs, the file name then the text, are built for the call, followed by the
        /// ActionID; the argument order must match the server's method.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        public virtual extern int Record([In] [MarshalAs(UnmanagedType.BStr)] string FileName, [In] [MarshalAs(UnmanagedType.BStr)] string Text, [In] int ActionID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        public virtual extern int IsBusy();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        public virtual extern int IsPaused();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(14)]
        public virtual extern int GetNumberOfFonts();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(15)]
        public virtual extern int FindFontAlias([In] [MarshalAs(UnmanagedType.BStr)] string AliasName);

        /// <summary>
        /// The returned BSTR is converted to a managed string and the native copy is released by
        /// the marshaller.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetFontName([In] int nth);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(17)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetFontAlias([In] int nth);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(18)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetFontUUID([In] int nth);

        /// <summary>
        /// The out shorts are filled from the server's reply; they can only be read after the call
        /// returns without an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(19)]
        public virtual extern int GetFontDate([In] int nth, out short Day, out short Month, out short Year, out short Hour, out short Minute);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(20)]
        public virtual extern int GetFontVersion([In] int nth);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(21)]
        public virtual extern int GetFontFlags([In] int nth);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(22)]
        public virtual extern int LoadSettings([In] [MarshalAs(UnmanagedType.BStr)] string ApplicationName);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(23)]
        public virtual extern int SaveSettings([In] [MarshalAs(UnmanagedType.BStr)] string ApplicationName);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(24)]
        public virtual extern int ResetLocal();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(25)]
        public virtual extern int ResetGlobal();

        /// <summary>
        /// The shorts carry 16-bit values to the server, so a sample rate fits in the int but bits
        /// per sample and channel counts must fit in a short.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(26)]
        public virtual extern int SetAudioFormat([In] int SamplesPerSec, [In] short BitsPerSamples, [In] short Channels);

        /// <summary>
        /// Reads back all three format values at once through out parameters, mirroring the
        /// argument order of SetAudioFormat.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(27)]
        public virtual extern int GetAudioFormat(out int SamplesPerSec, out short BitsPerSamples, out short Channels);

        /// <summary>
        /// Takes the same nth index that the GetFont name, alias and UUID readers accept.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(28)]
        public virtual extern int SetLocalFont([In] int nth);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(29)]
        public virtual extern int GetLocalFont();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(30)]
        public virtual extern int SetGlobalFont([In] int nth);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(31)]
        public virtual extern int GetGlobalFont();

        /// <summary>
        /// Volume, pitch, speed, intonation and roughness each follow this pattern: a Set taking
        /// one int and a Get returning one, in Local and Global forms, with no range check on the
        /// managed side.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(32)]
        public virtual extern int SetLocalVolume([In] int Value);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(33)]
        public virtual extern int GetLocalVolume();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(34)]
        public virtual extern int SetGlobalVolume([In] int Value);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(35)]
        public virtual extern int GetGlobalVolume();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(36)]
        public virtual extern int SetLocalPitch([In] int Value);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(37)]
        public virtual extern int GetLocalPitch();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(38)]
        public virtual extern int SetGlobalPitch([In] int Value);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(39)]
        public virtual extern int GetGlobalPitch();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(40)]
        public virtual extern int SetLocalSpeed([In] int Value);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(41)]
        public virtual extern int GetLocalSpeed();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(42)]
        public virtual extern int SetGlobalSpeed([In] int Value);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(43)]
        public virtual extern int GetGlobalSpeed();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(44)]
        public virtual extern int SetLocalIntonation([In] int Value);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(45)]
        public virtual extern int GetLocalIntonation();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(46)]
        public virtual extern int SetGlobalIntonation([In] int Value);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(47)]
        public virtual extern int GetGlobalIntonation();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(48)]
        public virtual extern int SetLocalRoughness([In] int Value);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(49)]
        public virtual extern int GetLocalRoughness();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(50)]
        public virtual extern int SetGlobalRoughness([In] int Value);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(51)]
        public virtual extern int GetGlobalRoughness();

        /// <summary>
        /// Takes no arguments and returns the server's int directly, like the matching Global call
        /// below.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(52)]
        public virtual extern int NotifyModeLocal();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(53)]
        public virtual extern int NotifyModeGlobal();

        /// <summary>
        /// Declared with id 59 to match ILogox4Control.Skip, so both dispatch paths reach the same
        /// server method.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(59)]
        public virtual extern int Skip();
    }
}
