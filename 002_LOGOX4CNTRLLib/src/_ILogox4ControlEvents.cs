/*
 * Declares the .NET view of a COM event interface that is reached only through IDispatch, so a
 * caller invokes each of its eight notifications by dispatch ID rather than by vtable slot. It
 * also declares one delegate type per notification, each with the same parameter list as its
 * interface method, so managed handlers can take the same integers. The delegates are marked not
 * visible to COM, so they are used only from managed code. The delegates appear in alphabetical
 * order, which has no effect on dispatch.
 */
namespace LOGOX4CNTRLLib {
    
    
    /// <summary>
    /// Represents the COM type 'LOGOX4CNTRLLib._ILogox4ControlEvents'.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.GuidAttribute("E971EFB6-2C52-4B8C-AFD3-5663BF2C0DC4")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface _ILogox4ControlEvents {
        
        /// <summary>
        /// Dispatch calls are matched on the DispId value, not on the method name or its position
        /// in the interface, so DISPID 1 must stay on NotifyAction. InternalCall means the runtime
        /// supplies the body, so there is no managed implementation here to edit. Each In attribute
        /// marks an integer that only flows into the receiver.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        void NotifyAction([System.Runtime.InteropServices.InAttribute()] int ActionID, [System.Runtime.InteropServices.InAttribute()] int Value);
        
        /// <summary>
        /// DISPID 2 carries a single integer, so its delegate is the one-argument NotifyMark
        /// handler. Giving two methods the same DispId would make their calls ambiguous.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        void NotifyMark([System.Runtime.InteropServices.InAttribute()] int Number);
        
        /// <summary>
        /// DISPID 3 passes two integers in the order Fonts, Chunks. Swapping the parameters would
        /// still compile but would silently exchange their values.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        void NotifyChunk([System.Runtime.InteropServices.InAttribute()] int Fonts, [System.Runtime.InteropServices.InAttribute()] int Chunks);
        
        /// <summary>
        /// DISPID 4 passes a parameter ID and its value, in that order. The NotifyParam delegate
        /// keeps the same order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        void NotifyParam([System.Runtime.InteropServices.InAttribute()] int ParamID, [System.Runtime.InteropServices.InAttribute()] int Value);
        
        /// <summary>
        /// DISPID 5 passes an offset and a length as two integers, in that order. The shown code
        /// does not say what unit they are measured in.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        void NotifySentence([System.Runtime.InteropServices.InAttribute()] int Offset, [System.Runtime.InteropServices.InAttribute()] int Length);
        
        /// <summary>
        /// DISPID 6 has the same Offset, Length signature as DISPID 5. It is told apart from DISPID
        /// 5 only by its dispatch ID, so renumbering either one would send calls to the wrong
        /// method.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        void NotifyWord([System.Runtime.InteropServices.InAttribute()] int Offset, [System.Runtime.InteropServices.InAttribute()] int Length);
        
        /// <summary>
        /// DISPID 7 passes two integers that are only named Param1 and Param2, and its delegate
        /// keeps the same generic names.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        void NotifyMouth([System.Runtime.InteropServices.InAttribute()] int Param1, [System.Runtime.InteropServices.InAttribute()] int Param2);
        
        /// <summary>
        /// DISPID 8 is the last notification and, like DISPID 2, carries a single integer. A new
        /// notification would need an unused DispId and its own matching delegate.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        void NotifyViseme([System.Runtime.InteropServices.InAttribute()] int Value);
    }

    /// <summary>
    /// Represents the _ILogox4ControlEvents_NotifyActionEventHandler declared in LOGOX4CNTRLLib.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _ILogox4ControlEvents_NotifyActionEventHandler([System.Runtime.InteropServices.InAttribute()] int ActionID, [System.Runtime.InteropServices.InAttribute()] int Value);

    /// <summary>
    /// Represents the _ILogox4ControlEvents_NotifyChunkEventHandler declared in LOGOX4CNTRLLib.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _ILogox4ControlEvents_NotifyChunkEventHandler([System.Runtime.InteropServices.InAttribute()] int Fonts, [System.Runtime.InteropServices.InAttribute()] int Chunks);

    /// <summary>
    /// Represents the _ILogox4ControlEvents_NotifyMarkEventHandler declared in LOGOX4CNTRLLib.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _ILogox4ControlEvents_NotifyMarkEventHandler([System.Runtime.InteropServices.InAttribute()] int Number);

    /// <summary>
    /// Represents the _ILogox4ControlEvents_NotifyMouthEventHandler declared in LOGOX4CNTRLLib.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _ILogox4ControlEvents_NotifyMouthEventHandler([System.Runtime.InteropServices.InAttribute()] int Param1, [System.Runtime.InteropServices.InAttribute()] int Param2);

    /// <summary>
    /// Represents the _ILogox4ControlEvents_NotifyParamEventHandler declared in LOGOX4CNTRLLib.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _ILogox4ControlEvents_NotifyParamEventHandler([System.Runtime.InteropServices.InAttribute()] int ParamID, [System.Runtime.InteropServices.InAttribute()] int Value);

    /// <summary>
    /// Represents the _ILogox4ControlEvents_NotifySentenceEventHandler declared in LOGOX4CNTRLLib.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _ILogox4ControlEvents_NotifySentenceEventHandler([System.Runtime.InteropServices.InAttribute()] int Offset, [System.Runtime.InteropServices.InAttribute()] int Length);

    /// <summary>
    /// Represents the _ILogox4ControlEvents_NotifyVisemeEventHandler declared in LOGOX4CNTRLLib.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _ILogox4ControlEvents_NotifyVisemeEventHandler([System.Runtime.InteropServices.InAttribute()] int Value);

    /// <summary>
    /// Represents the _ILogox4ControlEvents_NotifyWordEventHandler declared in LOGOX4CNTRLLib.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _ILogox4ControlEvents_NotifyWordEventHandler([System.Runtime.InteropServices.InAttribute()] int Offset, [System.Runtime.InteropServices.InAttribute()] int Length);
}
