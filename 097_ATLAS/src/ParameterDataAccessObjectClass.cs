/*
 * Binds a creatable COM class so managed code can instantiate it and call it through either
 * interface declared alongside. Callers write new with ParameterDataAccessObject; its CoClass
 * attribute makes the compiler create ParameterDataAccessObjectClass instead, and the runtime
 * activates the native class by the Guid on that class. The class's public extern members serve
 * IParameterDataAccessObject2, and its explicit members serve IParameterDataAccessObject. As a
 * result, the properties are reachable only through a reference typed as that second interface.
 * Every call is forwarded by the runtime to the native object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ATLAS
{


    /// <summary>
    /// Shares the class's Guid because this interface stands for the coclass itself. new
    /// ParameterDataAccessObject() creates a ParameterDataAccessObjectClass and returns it typed as
    /// this interface, which adds no members beyond IParameterDataAccessObject2.
    /// </summary>
    [ComImport, Guid("3C250CBF-6CC9-11D2-9457-00004B48467E"), CoClass(typeof(ParameterDataAccessObjectClass))]
    public interface ParameterDataAccessObject : IParameterDataAccessObject2 {
    }


    /// <summary>
    /// ComImport on a class with no managed bodies makes construction a COM activation that uses
    /// this Guid as the class id. If that class is not registered, creation fails with an
    /// exception. ClassInterfaceType.None means no extra class interface is generated, so only the
    /// listed interfaces are exposed.
    /// </summary>
    [ComImport, ClassInterface(ClassInterfaceType.None), Guid("3C250CBF-6CC9-11D2-9457-00004B48467E")]
    public class ParameterDataAccessObjectClass : IParameterDataAccessObject2, ParameterDataAccessObject, IParameterDataAccessObject
    {

        /// <summary>
        /// Public virtual extern members implicitly implement IParameterDataAccessObject2 (and so
        /// ParameterDataAccessObject) by matching name and signature. A call made through a class
        /// reference is therefore forwarded through that interface.
        /// </summary>
        [DispId(100)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetNextData([In] int nSamples, [MarshalAs(UnmanagedType.Struct)] out object afData, [Optional, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus);


        [DispId(101)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetNextSamples([In] int nSamples, [MarshalAs(UnmanagedType.Struct)] out object afData, [Optional, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus, [Optional, MarshalAs(UnmanagedType.Struct)] out object adfTime);


        [DispId(102)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetDataStats([In] double dfStartTime, [In] double dfDuration, [MarshalAs(UnmanagedType.Struct)] out object pfMaxValue, [MarshalAs(UnmanagedType.Struct)] out object pfMinValue, [MarshalAs(UnmanagedType.Struct)] out object pfMeanValue, [Optional, MarshalAs(UnmanagedType.Struct)] out object pdfMaxTime, [Optional, MarshalAs(UnmanagedType.Struct)] out object peMaxStatus, [Optional, MarshalAs(UnmanagedType.Struct)] out object pdfMinTime, [Optional, MarshalAs(UnmanagedType.Struct)] out object peMinStatus);


        [DispId(103)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Goto([In] double dfTime);


        [DispId(104)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object GetNextSamplesMATLAB([In] int nSamples);


        [DispId(105)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetPrevSamples([In] int nSamples, [MarshalAs(UnmanagedType.Struct)] out object afData, [Optional, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus, [Optional, MarshalAs(UnmanagedType.Struct)] out object adfTime);


        /// <summary>
        /// Calling this on a ParameterDataAccessObjectClass reference reaches the same native
        /// member as calling it through IParameterDataAccessObject2. It does not reach the explicit
        /// copy further down.
        /// </summary>
        [DispId(106)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int GetSamples([In] int nMaxSamples, [In] double dfStartTime, [In] double dfEndTime, [Optional, MarshalAs(UnmanagedType.Struct)] out object adfData, [Optional, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus, [Optional, MarshalAs(UnmanagedType.Struct)] out object adfTime);


        [DispId(107)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int GetSampleCount([In] double dfStartTime, [In] double dfEndTime);


        [DispId(108)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object GetNextDataMATLAB([In] int nSamples);


        [DispId(109)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object GetNextSamplesOnlyMATLAB([In] int nSamples);


        [DispId(110)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object GetNextDataOnlyMATLAB([In] int nSamples);


        [DispId(111)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object GetNextSamplesStatusMATLAB([In] int nSamples);


        [DispId(112)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object GetNextSampleTimesMATLAB([In] int nSamples);


        [DispId(113)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object GetNextDataStatusMATLAB([In] int nSamples);


        [DispId(114)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetNextDiffSamples([In] int nSamples, [In] double dDiff, [MarshalAs(UnmanagedType.Struct)] out object afData, [Optional, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus, [Optional, MarshalAs(UnmanagedType.Struct)] out object adfTime);


        [DispId(115)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetPrevDiffSamples([In] int nSamples, [In] double dDiff, [MarshalAs(UnmanagedType.Struct)] out object afData, [Optional, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus, [Optional, MarshalAs(UnmanagedType.Struct)] out object adfTime);


        [DispId(116)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool GetSequentialData([In] double dStartTime, [In] double dEndTime, [MarshalAs(UnmanagedType.Struct)] out object awData, [MarshalAs(UnmanagedType.Struct)] out object adwSequences, [MarshalAs(UnmanagedType.Struct)] out object awMasks, out int pDataLength);


        /// <summary>
        /// Has no explicit counterpart below because IParameterDataAccessObject does not declare
        /// it. A caller holding only that interface must cast to reach it.
        /// </summary>
        [DispId(117)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int GetSamplesNonVariant([In] int nMaxSamples, [In] double dfStartTime, [In] double dfEndTime, out double adfData, out ushort aeDataStatus, out double adfTime);


        /// <summary>
        /// This explicit implementation is visible only through an IParameterDataAccessObject
        /// reference, where the runtime queries the object for that interface and goes through
        /// IDispatch. A class or IParameterDataAccessObject2 reference does not show it.
        /// </summary>
        extern bool IParameterDataAccessObject.Interpolate
        {

            [MethodImpl(MethodImplOptions.InternalCall)]
            get;

            // The In marking makes the setter's value flow one way into the COM object, with
            // nothing copied back.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            set;
        }


        /// <summary>
        /// Also reachable only after casting to IParameterDataAccessObject. The getter and setter
        /// are each a separate native round trip.
        /// </summary>
        extern double IParameterDataAccessObject.SampleTime
        {

            [MethodImpl(MethodImplOptions.InternalCall)]
            get;

            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            set;
        }


        extern ESampleMode IParameterDataAccessObject.SampleMode
        {

            [MethodImpl(MethodImplOptions.InternalCall)]
            get;

            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            set;
        }


        /// <summary>
        /// These explicit methods repeat the names and signatures of the public ones above but are
        /// bound to IParameterDataAccessObject. The same call therefore reaches the native object
        /// through Invoke with that interface's DispId rather than through the vtable. Keeping both
        /// sets lets a reference of either interface type work.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IParameterDataAccessObject.GetNextData([In] int nSamples, [MarshalAs(UnmanagedType.Struct)] out object afData, [Optional, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus);


        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IParameterDataAccessObject.GetNextSamples([In] int nSamples, [MarshalAs(UnmanagedType.Struct)] out object afData, [Optional, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus, [Optional, MarshalAs(UnmanagedType.Struct)] out object adfTime);


        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IParameterDataAccessObject.GetDataStats([In] double dfStartTime, [In] double dfDuration, [MarshalAs(UnmanagedType.Struct)] out object pfMaxValue, [MarshalAs(UnmanagedType.Struct)] out object pfMinValue, [MarshalAs(UnmanagedType.Struct)] out object pfMeanValue, [Optional, MarshalAs(UnmanagedType.Struct)] out object pdfMaxTime, [Optional, MarshalAs(UnmanagedType.Struct)] out object peMaxStatus, [Optional, MarshalAs(UnmanagedType.Struct)] out object pdfMinTime, [Optional, MarshalAs(UnmanagedType.Struct)] out object peMinStatus);


        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IParameterDataAccessObject.Goto([In] double dfTime);


        /// <summary>
        /// The returned VARIANT arrives as object here just as on the public member, so the
        /// caller's cast is the same on either path.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        extern object IParameterDataAccessObject.GetNextSamplesMATLAB([In] int nSamples);


        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IParameterDataAccessObject.GetPrevSamples([In] int nSamples, [MarshalAs(UnmanagedType.Struct)] out object afData, [Optional, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus, [Optional, MarshalAs(UnmanagedType.Struct)] out object adfTime);


        [MethodImpl(MethodImplOptions.InternalCall)]
        extern int IParameterDataAccessObject.GetSamples([In] int nMaxSamples, [In] double dfStartTime, [In] double dfEndTime, [Optional, MarshalAs(UnmanagedType.Struct)] out object adfData, [Optional, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus, [Optional, MarshalAs(UnmanagedType.Struct)] out object adfTime);


        [MethodImpl(MethodImplOptions.InternalCall)]
        extern int IParameterDataAccessObject.GetSampleCount([In] double dfStartTime, [In] double dfEndTime);


        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        extern object IParameterDataAccessObject.GetNextDataMATLAB([In] int nSamples);


        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        extern object IParameterDataAccessObject.GetNextSamplesOnlyMATLAB([In] int nSamples);


        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        extern object IParameterDataAccessObject.GetNextDataOnlyMATLAB([In] int nSamples);


        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        extern object IParameterDataAccessObject.GetNextSamplesStatusMATLAB([In] int nSamples);


        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        extern object IParameterDataAccessObject.GetNextSampleTimesMATLAB([In] int nSamples);


        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        extern object IParameterDataAccessObject.GetNextDataStatusMATLAB([In] int nSamples);


        /// <summary>
        /// The dDiff argument is packed into the Invoke call together with the count. The order of
        /// these arguments must match the interface declaration.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IParameterDataAccessObject.GetNextDiffSamples([In] int nSamples, [In] double dDiff, [MarshalAs(UnmanagedType.Struct)] out object afData, [Optional, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus, [Optional, MarshalAs(UnmanagedType.Struct)] out object adfTime);


        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IParameterDataAccessObject.GetPrevDiffSamples([In] int nSamples, [In] double dDiff, [MarshalAs(UnmanagedType.Struct)] out object afData, [Optional, MarshalAs(UnmanagedType.Struct)] out object aeDataStatus, [Optional, MarshalAs(UnmanagedType.Struct)] out object adfTime);


        /// <summary>
        /// Last explicit member. Any method added to IParameterDataAccessObject needs a matching
        /// explicit extern here, or the class no longer compiles as an implementation of that
        /// interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IParameterDataAccessObject.GetSequentialData([In] double dStartTime, [In] double dEndTime, [MarshalAs(UnmanagedType.Struct)] out object awData, [MarshalAs(UnmanagedType.Struct)] out object adwSequences, [MarshalAs(UnmanagedType.Struct)] out object awMasks, out int pDataLength);
    }
}
