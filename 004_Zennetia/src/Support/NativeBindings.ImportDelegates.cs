#pragma warning disable 1591

namespace Support
{
    using System;
    
    
    internal partial class NativeBindings
    {
        
        /// <summary>
        ///Delegate for the SyraLorVMGetTimeMeasurements function.
        ///</summary>
        private delegate System.IntPtr SyraLorVMGetTimeMeasurementsDelegate([NativeTypeAttribute("MdlVm*")] System.IntPtr hVM, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);

        /// <summary>
        ///Delegate for the LoadTree function.
        ///</summary>
        private unsafe delegate int LoadTreeDelegate(int reposNo, byte* _filename, int treeId, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);

        /// <summary>
        ///Delegate for the CreateWordLevenshtein function.
        ///</summary>
        private delegate System.IntPtr CreateWordLevenshteinDelegate([NativeTypeAttribute("const char*")] System.IntPtr query, int maxEditDistance, int missingWordCost, int extraWordCost, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);

        /// <summary>
        ///Delegate for the GpcPolygonClip function.
        ///</summary>
        private delegate void GpcPolygonClipDelegate([System.Runtime.InteropServices.In()] Zennetia.SyraLor.GpcWrapper.GpcOperation set_operation, [System.Runtime.InteropServices.In()] ref Zennetia.SyraLor.GpcWrapper.gpc_polygon subject_polygon, [System.Runtime.InteropServices.In()] ref Zennetia.SyraLor.GpcWrapper.gpc_polygon clip_polygon, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref Zennetia.SyraLor.GpcWrapper.gpc_polygon result_polygon, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);

        /// <summary>
        ///Delegate for the SyraLorTimeZoneGetTimeZoneDetails function.
        ///</summary>
        private delegate void SyraLorTimeZoneGetTimeZoneDetailsDelegate(int file_no, int tznum, out Zennetia.SyraLor.TimeZone tzInfo, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);

        /// <summary>
        ///Delegate for the SyraLorRegexMatch function.
        ///</summary>
        private unsafe delegate int SyraLorRegexMatchDelegate([NativeTypeAttribute("const char*")] byte* _pattern, [NativeTypeAttribute("const char*")] byte* _text, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);

        /// <summary>
        ///Delegate for the SyraLorQueryPoints function.
        ///</summary>
        private unsafe delegate void SyraLorQueryPointsDelegate([NativeTypeAttribute("QueryHandle*")] out System.IntPtr handle, [NativeTypeAttribute("LinkedList<NativeFeature*>*")] out System.IntPtr results, byte* _table, uint maxPop, ref Zennetia.SyraLor.Rectangle rect, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);

        /// <summary>
        ///Delegate for the AddressLookup function.
        ///</summary>
        private delegate void AddressLookupDelegate([NativeTypeAttribute("const char*")] System.IntPtr prefix, int Number, [NativeTypeAttribute("const char**")] System.IntPtr[] street, int numNames, uint fileNo, int country, [NativeTypeAttribute("char *")] System.IntPtr suffixBuffer, uint suffixBufferSize, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);

        /// <summary>
        ///Delegate for the RegisterStackExtractor function.
        ///</summary>
        private delegate void RegisterStackExtractorDelegate([MarshalHintAttribute(System.Runtime.InteropServices.UnmanagedType.FunctionPtr)] Zennetia.SyraLor.GBMarshalHelper.ExtractStackDelegate f, out Zennetia.SyraLor.Internal.GBError delegateError, out System.IntPtr delegateErrorMessage);
    }
}
