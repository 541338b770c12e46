/*
 * Declares two managed views of one COM component that reads a parameter's data, so .NET code can
 * call the unmanaged object without hand-written marshaling. IParameterDataAccessObject2 is bound
 * as a vtable interface, while IParameterDataAccessObject is bound as a dispatch-only interface
 * whose calls go through IDispatch by DispId. Both declare the same read methods under DispIds 100
 * to 116. Only the second has the three read-write properties, and only the first has
 * GetSamplesNonVariant. No member has a managed body: each is an InternalCall that the runtime
 * forwards to the COM object. The Next and Prev readers take no start position, so where they read
 * from is state held inside that object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ATLAS
{


    /// <summary>
    /// InterfaceIsIUnknown makes callers reach each method by its vtable slot, and the slots follow
    /// declaration order. Inserting, removing or reordering members here therefore makes every
    /// later call land on the wrong native function. On this early-bound path the DispId attributes
    /// do not choose the slot.
    /// </summary>
    [ComImport, Guid("FAD04140-7ECF-11D2-9457-00004B48467E"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

    public interface IParameterDataAccessObject2

    {

        /// <summary>
        /// Each result comes back as a VARIANT marshaled to object, so callers must cast it to
        /// whatever type the component stored. The status output is marked Optional for COM, but C#
        /// still requires a variable to receive it.
        /// </summary>
        [DispId(100)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetNextData([In] int nSamples, [MarshalAs(UnmanagedType.Struct)] out object afData, [Optional, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus);


        /// <summary>
        /// Same shape as GetNextData, with a third optional VARIANT for times. nSamples is the only
        /// input, so where the read starts is decided inside the COM object, not by this call's
        /// arguments.
        /// </summary>
        [DispId(101)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetNextSamples([In] int nSamples, [MarshalAs(UnmanagedType.Struct)] out object afData, [Optional, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus, [Optional, MarshalAs(UnmanagedType.Struct)] out object adfTime);


        /// <summary>
        /// Takes a start time and a duration rather than an end time, unlike GetSamples and
        /// GetSampleCount. Max, min and mean are required outputs; the times and statuses of the
        /// extremes are optional.
        /// </summary>
        [DispId(102)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetDataStats([In] double dfStartTime, [In] double dfDuration, [MarshalAs(UnmanagedType.Struct)] out object pfMaxValue, [MarshalAs(UnmanagedType.Struct)] out object pfMinValue, [MarshalAs(UnmanagedType.Struct)] out object pfMeanValue, [Optional, MarshalAs(UnmanagedType.Struct)] out object pdfMaxTime, [Optional, MarshalAs(UnmanagedType.Struct)] out object peMaxStatus, [Optional, MarshalAs(UnmanagedType.Struct)] out object pdfMinTime, [Optional, MarshalAs(UnmanagedType.Struct)] out object peMinStatus);


        /// <summary>
        /// Takes only a time and returns nothing. Without PreserveSig, a failed HRESULT from the
        /// native call surfaces as an exception rather than as a return value.
        /// </summary>
        [DispId(103)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Goto([In] double dfTime);


        /// <summary>
        /// The MATLAB-suffixed members return their result as the single VARIANT return value
        /// instead of through out parameters. Each of them takes only a sample count.
        /// </summary>
        [DispId(104)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetNextSamplesMATLAB([In] int nSamples);


        /// <summary>
        /// Has exactly the same parameters as GetNextSamples. Only the member name differs, so
        /// which way the read moves is chosen inside the COM object, not by any argument.
        /// </summary>
        [DispId(105)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetPrevSamples([In] int nSamples, [MarshalAs(UnmanagedType.Struct)] out object afData, [Optional, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus, [Optional, MarshalAs(UnmanagedType.Struct)] out object adfTime);


        /// <summary>
        /// The int is the native call's retval mapped to a return value, not an HRESULT. All three
        /// array outputs are optional here, whereas the Next and Prev readers require the data
        /// output.
        /// </summary>
        [DispId(106)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int GetSamples([In] int nMaxSamples, [In] double dfStartTime, [In] double dfEndTime, [Optional, MarshalAs(UnmanagedType.Struct)] out object adfData, [Optional, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus, [Optional, MarshalAs(UnmanagedType.Struct)] out object adfTime);


        [DispId(107)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int GetSampleCount([In] double dfStartTime, [In] double dfEndTime);


        [DispId(108)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetNextDataMATLAB([In] int nSamples);


        [DispId(109)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetNextSamplesOnlyMATLAB([In] int nSamples);


        [DispId(110)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetNextDataOnlyMATLAB([In] int nSamples);


        [DispId(111)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetNextSamplesStatusMATLAB([In] int nSamples);


        [DispId(112)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetNextSampleTimesMATLAB([In] int nSamples);


        [DispId(113)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetNextDataStatusMATLAB([In] int nSamples);


        /// <summary>
        /// Adds a double passed by value between the count and the outputs. The output list is
        /// otherwise identical to GetNextSamples, so code that unpacks one result can unpack the
        /// other.
        /// </summary>
        [DispId(114)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetNextDiffSamples([In] int nSamples, [In] double dDiff, [MarshalAs(UnmanagedType.Struct)] out object afData, [Optional, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus, [Optional, MarshalAs(UnmanagedType.Struct)] out object adfTime);


        [DispId(115)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetPrevDiffSamples([In] int nSamples, [In] double dDiff, [MarshalAs(UnmanagedType.Struct)] out object afData, [Optional, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus, [Optional, MarshalAs(UnmanagedType.Struct)] out object adfTime);


        /// <summary>
        /// Unlike the other readers, this returns a bool and reports a length through a plain out
        /// int. All three of its VARIANT outputs are required.
        /// </summary>
        [DispId(116)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool GetSequentialData([In] double dStartTime, [In] double dEndTime, [MarshalAs(UnmanagedType.Struct)] out object awData, [MarshalAs(UnmanagedType.Struct)] out object adwSequences, [MarshalAs(UnmanagedType.Struct)] out object awMasks, out int pDataLength);


        /// <summary>
        /// Exists only on this interface. It exchanges plain doubles and a ushort instead of
        /// VARIANTs, so its results need no cast.
        /// </summary>
        [DispId(117)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int GetSamplesNonVariant([In] int nMaxSamples, [In] double dfStartTime, [In] double dfEndTime, out double adfData, out ushort aeDataStatus, out double adfTime);
    }


    /// <summary>
    /// InterfaceIsIDispatch routes every call through IDispatch::Invoke, so here the DispId, not
    /// declaration order, selects the native member. Changing a DispId breaks that call even if the
    /// name stays the same. DispIds 100 to 116 repeat those of IParameterDataAccessObject2 with
    /// identical signatures.
    /// </summary>
    [ComImport, Guid("2857CD54-1560-11D3-A5FB-DE57C6B19962"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]

    public interface IParameterDataAccessObject

    {

        [DispId(100)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetNextData([In] int nSamples, [MarshalAs(UnmanagedType.Struct)] out object afData, [Optional, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus);


        [DispId(101)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetNextSamples([In] int nSamples, [MarshalAs(UnmanagedType.Struct)] out object afData, [Optional, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus, [Optional, MarshalAs(UnmanagedType.Struct)] out object adfTime);


        [DispId(102)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetDataStats([In] double dfStartTime, [In] double dfDuration, [MarshalAs(UnmanagedType.Struct)] out object pfMaxValue, [MarshalAs(UnmanagedType.Struct)] out object pfMinValue, [MarshalAs(UnmanagedType.Struct)] out object pfMeanValue, [Optional, MarshalAs(UnmanagedType.Struct)] out object pdfMaxTime, [Optional, MarshalAs(UnmanagedType.Struct)] out object peMaxStatus, [Optional, MarshalAs(UnmanagedType.Struct)] out object pdfMinTime, [Optional, MarshalAs(UnmanagedType.Struct)] out object peMinStatus);


        [DispId(103)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Goto([In] double dfTime);


        [DispId(104)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetNextSamplesMATLAB([In] int nSamples);


        [DispId(105)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetPrevSamples([In] int nSamples, [MarshalAs(UnmanagedType.Struct)] out object afData, [Optional, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus, [Optional, MarshalAs(UnmanagedType.Struct)] out object adfTime);


        [DispId(106)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int GetSamples([In] int nMaxSamples, [In] double dfStartTime, [In] double dfEndTime, [Optional, MarshalAs(UnmanagedType.Struct)] out object adfData, [Optional, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus, [Optional, MarshalAs(UnmanagedType.Struct)] out object adfTime);


        [DispId(107)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int GetSampleCount([In] double dfStartTime, [In] double dfEndTime);


        [DispId(108)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetNextDataMATLAB([In] int nSamples);


        [DispId(109)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetNextSamplesOnlyMATLAB([In] int nSamples);


        [DispId(110)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetNextDataOnlyMATLAB([In] int nSamples);


        [DispId(111)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetNextSamplesStatusMATLAB([In] int nSamples);


        [DispId(112)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetNextSampleTimesMATLAB([In] int nSamples);


        [DispId(113)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetNextDataStatusMATLAB([In] int nSamples);


        [DispId(114)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetNextDiffSamples([In] int nSamples, [In] double dDiff, [MarshalAs(UnmanagedType.Struct)] out object afData, [Optional, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus, [Optional, MarshalAs(UnmanagedType.Struct)] out object adfTime);


        [DispId(115)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetPrevDiffSamples([In] int nSamples, [In] double dDiff, [MarshalAs(UnmanagedType.Struct)] out object afData, [Optional, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus, [Optional, MarshalAs(UnmanagedType.Struct)] out object adfTime);


        [DispId(116)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool GetSequentialData([In] double dStartTime, [In] double dEndTime, [MarshalAs(UnmanagedType.Struct)] out object awData, [MarshalAs(UnmanagedType.Struct)] out object adwSequences, [MarshalAs(UnmanagedType.Struct)] out object awMasks, out int pDataLength);
        /// <summary>
        /// Unlike the methods above, the three properties carry no DispId. They are declared only
        /// on this interface, so code holding IParameterDataAccessObject2 reaches them only after
        /// casting to this interface, which queries the COM object for it.
        /// </summary>
        bool Interpolate
        {
    
            // The getter and setter are also InternalCall, so every read or write is a round trip
            // into the COM object, and a failure surfaces as an exception.
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
    
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            set;
        }


        double SampleTime
        {
    
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
    
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            set;
        }


        /// <summary>
        /// Typed as the ESampleMode enum, which the marshaler passes as its underlying integer
        /// value.
        /// </summary>
        ESampleMode SampleMode
        {
    
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
    
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            set;
        }
    }
}
