/*
 * Static entry points that native callers reach through raw pointers, in four patterns. Init
 * functions return 0 and Release functions return at once, while most accessors return a fixed
 * code without reading their arguments. Release shims reinterpret a native block as another layout
 * and hand it to a matching destroy or free routine. Service bridges resolve a managed object from
 * a native wrapper and pass it data read from a closure block. The GCHandle helpers keep a handle
 * in a block's first 8 bytes, used in the order Allocate, then Set or Get, then Free.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
    /// <summary>
    /// Returns 0 without reading or writing the block. A caller that treats 0 as success therefore
    /// sees initialization succeed, even for a null pointer.
    /// </summary>
    internal static unsafe int InitParameters(CParameters* r)
    {
        return 0;
    }

    /// <summary>
    /// Empty body, so a null pointer or a repeated release has no effect. Nothing set up by
    /// InitParameters needs undoing.
    /// </summary>
    internal static unsafe void ReleaseParameters(CParameters* r)
    {
    }

    /// <summary>
    /// Returns the constant -2147467263 and leaves *pbShow unwritten, so the caller must not read
    /// the out value after this call. Most other accessors here that take a native object pointer
    /// end the same way.
    /// </summary>
    internal static unsafe int GetParameterVisibility(CParameters* r, short* pbShow)
    {
        return -2147467263;
    }

    /// <summary>
    /// bShow is ignored and nothing is stored, so a later GetParameterVisibility cannot reflect the
    /// value passed here.
    /// </summary>
    internal static unsafe int SetParameterVisibility(CParameters* r, short bShow)
    {
        return -2147467263;
    }

    internal static unsafe int GetParameterEnabled(CParameters* r, short* pbShow)
    {
        return -2147467263;
    }

    internal static unsafe int SetParameterEnabled(CParameters* r, short bShow)
    {
        return -2147467263;
    }

    /// <summary>
    /// Performs no checks on the block and returns -2147467263 whatever it holds, including when r
    /// is null.
    /// </summary>
    internal static unsafe int ValidateParameters(CParameters* r)
    {
        return -2147467263;
    }

    /// <summary>
    /// Returns 0 without touching the lap block, matching the other Init functions.
    /// </summary>
    internal static unsafe int InitLap(CLap* r)
    {
        return 0;
    }

    internal static unsafe void ReleaseLap(CLap* r)
    {
    }

    internal static unsafe int InitLaps(CLaps* r)
    {
        return 0;
    }

    internal static unsafe void ReleaseLaps(CLaps* r)
    {
    }

    /// <summary>
    /// dfTime is neither stored nor range-checked. Negative, NaN or huge values all give the same
    /// -2147467263.
    /// </summary>
    internal static unsafe int SetLapsTime(CLaps* r, double dfTime)
    {
        return -2147467263;
    }

    /// <summary>
    /// nLap is not bounds-checked. Zero, negative and out-of-range lap numbers all return
    /// -2147467263, and no selection is recorded.
    /// </summary>
    internal static unsafe int SelectLap(CLaps* r, int nLap)
    {
        return -2147467263;
    }

    /// <summary>
    /// Casts the opaque block to a NativeOperationContext, with no copy and no null test, and
    /// passes it to DestroyNativeOperationContext. The caller must pass a block that really has
    /// that layout, because the cast checks nothing.
    /// </summary>
    internal static unsafe void ReleaseStdEsHandle(StandardLayouts.OpaqueBlock27* r)
    {
        DestroyNativeOperationContext((StandardLayouts.NativeOperationContext*)r);
    }

    /// <summary>
    /// Result-side partner of ReleaseStdEsHandle: the block goes to DestroyNativeOperationResult
    /// through the same unchecked pointer cast.
    /// </summary>
    internal static unsafe void ReleaseStdEtHandle(StandardLayouts.OpaqueBlock19* r)
    {
        DestroyNativeOperationResult((StandardLayouts.NativeOperationResult*)r);
    }

    /// <summary>
    /// Returns 0 and leaves the data access block as it was.
    /// </summary>
    internal static unsafe int InitParameterData(CParameterDataAccessObject* r)
    {
        return 0;
    }

    internal static unsafe void ReleaseParameterData(CParameterDataAccessObject* r)
    {
    }

    /// <summary>
    /// *pdfTime keeps whatever the caller put there. A caller that reads it despite the -2147467263
    /// return gets its own starting value back.
    /// </summary>
    internal static unsafe int GetParameterDataTime(CParameterDataAccessObject* r, double* pdfTime)
    {
        return -2147467263;
    }

    /// <summary>
    /// None of the three VARIANT outputs is written, and neither is *pnSamples. A caller that sizes
    /// arrays from *pnSamples afterwards reads its own prior value. nMaxSamples and the time window
    /// are not validated, even when dfStartTime is greater than dfEndTime.
    /// </summary>
    internal static unsafe int GetParameterSamples(CParameterDataAccessObject* r, int nMaxSamples, double dfStartTime, double dfEndTime, tagVARIANT* adfData, tagVARIANT* aeDataStatus, tagVARIANT* adfTime, int* pnSamples)
    {
        return -2147467263;
    }

    /// <summary>
    /// nSamples is not compared with the VARIANT contents. Zero or negative counts return the same
    /// -2147467263 as positive ones.
    /// </summary>
    internal static unsafe int ReadParameterValues(CParameterDataAccessObject* r, int nSamples, tagVARIANT* pvarData)
    {
        return -2147467263;
    }

    /// <summary>
    /// pvarData is never read, so no sample values reach any store.
    /// </summary>
    internal static unsafe int WriteParameterValues(CParameterDataAccessObject* r, int nSamples, tagVARIANT* pvarData)
    {
        return -2147467263;
    }

    internal static unsafe int ReadParameterSnapshot(CParameterDataAccessObject* r, int nSamples, tagVARIANT* pvarData)
    {
        return -2147467263;
    }

    /// <summary>
    /// *pvarStatus is left as passed, whatever nSamples is.
    /// </summary>
    internal static unsafe int GetParameterStatus(CParameterDataAccessObject* r, int nSamples, tagVARIANT* pvarStatus)
    {
        return -2147467263;
    }

    internal static unsafe int GetParameterTimes(CParameterDataAccessObject* r, int nSamples, tagVARIANT* pvarTimes)
    {
        return -2147467263;
    }

    internal static unsafe int SetParameterStatus(CParameterDataAccessObject* r, int nSamples, tagVARIANT* pvarStatus)
    {
        return -2147467263;
    }

    /// <summary>
    /// dDiff and nSamples are ignored, and the three VARIANT outputs stay as passed in.
    /// </summary>
    internal static unsafe int GetParameterSamplesByDiff(CParameterDataAccessObject* r, int nSamples, double dDiff, tagVARIANT* afData, tagVARIANT* aeDataStatus, tagVARIANT* adfTime)
    {
        return -2147467263;
    }

    internal static unsafe int GetParameterDiffSamples(CParameterDataAccessObject* r, int nSamples, double dDiff, tagVARIANT* afData, tagVARIANT* aeDataStatus, tagVARIANT* adfTime)
    {
        return -2147467263;
    }

    /// <summary>
    /// Neither *pDataLength nor *Result is set. Both hold only what the caller put there before the
    /// call.
    /// </summary>
    internal static unsafe int GetParameterSequences(CParameterDataAccessObject* r, double dStartTime, double dEndTime, tagVARIANT* awData, tagVARIANT* adwSequences, tagVARIANT* awMasks, int* pDataLength, short* Result)
    {
        return -2147467263;
    }

    /// <summary>
    /// Takes raw double and ushort buffers where GetParameterSamples takes VARIANTs. Even so, no
    /// buffer is written, and nMaxSamples is never compared with the buffer sizes.
    /// </summary>
    internal static unsafe int GetParameterSamplesRange(CParameterDataAccessObject* r, int nMaxSamples, double dfStartTime, double dfEndTime, double* adfData, ushort* aeDataStatus, double* adfTime, int* pnSamples)
    {
        return -2147467263;
    }

    internal static unsafe int GetParameterSamplesBuffer(CParameterDataAccessObject* r, int nSamples, tagVARIANT* afData, tagVARIANT* aeDataStatus)
    {
        return -2147467263;
    }

    /// <summary>
    /// Returns 0 without reading the session detail block.
    /// </summary>
    internal static unsafe int InitSessionDetail(CSessionDetail* r)
    {
        return 0;
    }

    internal static unsafe void ReleaseSessionDetail(CSessionDetail* r)
    {
    }

    /// <summary>
    /// strValue is not dereferenced, so a null or unterminated string pointer does not change the
    /// -2147467263 result.
    /// </summary>
    internal static unsafe int SetSessionDetailName(CSessionDetail* r, char* strValue)
    {
        return -2147467263;
    }

    internal static unsafe int InitSessionDetails(CSessionDetails* r)
    {
        return 0;
    }

    internal static unsafe void ReleaseSessionDetails(CSessionDetails* r)
    {
    }

    /// <summary>
    /// Treats the block as a StringHandle and frees it through FreeString. ReleaseGzHandle,
    /// ReleaseHeHandle and ReleaseHsHandle do the same for their own block types.
    /// </summary>
    internal static unsafe void ReleaseExHandle(NativeBlock8E* r)
    {
        FreeString((StringHandle*)r);
    }

    /// <summary>
    /// Destroys session detail blocks through DestroySessionDetailContext, after the same unchecked
    /// reinterpretation as the other Std release shims.
    /// </summary>
    internal static unsafe void ReleaseStdEyHandle(StandardLayouts.SessionDetailBlock* r)
    {
        DestroySessionDetailContext((StandardLayouts.SessionDetailContext*)r);
    }

    internal static unsafe int InitSessionEvent(CSessionEvent* r)
    {
        return 0;
    }

    internal static unsafe void ReleaseSessionEvent(CSessionEvent* r)
    {
    }

    /// <summary>
    /// Both output VARIANTs are left as passed in.
    /// </summary>
    internal static unsafe int GetSessionEventWords(CSessionEvent* r, tagVARIANT* awWords, tagVARIANT* astrConversionIdentifiers)
    {
        return -2147467263;
    }

    internal static unsafe int GetSessionEventRule(CSessionEvent* r, tagVARIANT* astrConversionRule)
    {
        return -2147467263;
    }

    internal static unsafe int SetSessionEventRule(CSessionEvent* r, tagVARIANT* astrConversionRule)
    {
        return -2147467263;
    }

    /// <summary>
    /// Nothing is appended, because the rule VARIANT is never read. Repeated calls with the same
    /// rule therefore have no cumulative effect.
    /// </summary>
    internal static unsafe int AddSessionEventRule(CSessionEvent* r, tagVARIANT* astrConversionRule)
    {
        return -2147467263;
    }

    internal static unsafe int InitSessionEvents(CSessionEvents* r)
    {
        return 0;
    }

    internal static unsafe void ReleaseSessionEvents(CSessionEvents* r)
    {
    }

    /// <summary>
    /// Forwards to InvokeRegistrar with the shared RegistrarModule, selector 103, the caller's flag
    /// and a fixed final 0, and returns that code unchanged. RegisterApplicationCallbacks differs
    /// only by using 102.
    /// </summary>
    internal static unsafe int RegisterSessionCallbacks(int bRegister)
    {
        return InvokeRegistrar(RegistrarModule, 103u, bRegister, 0L);
    }

    internal static unsafe int InitSession(CSession* r)
    {
        return 0;
    }

    internal static unsafe void ReleaseSession(CSession* r)
    {
    }

    internal static unsafe int GetSessionMarkers(CSession* r, IMarkers** ppMarkers)
    {
        return -2147467263;
    }

    internal static unsafe int GetSessionIsLive(CSession* r, short* Result)
    {
        return -2147467263;
    }

    internal static unsafe int GetSessionIsRecording(CSession* r, short* Result)
    {
        return -2147467263;
    }

    /// <summary>
    /// Changes no session state, so GetSessionIsLive and GetSessionIsRecording return the same
    /// constant after this call as before it.
    /// </summary>
    internal static unsafe int StartSession(CSession* r)
    {
        return -2147467263;
    }

    internal static unsafe int GetSessionIsPaused(CSession* r, short* pbResult)
    {
        return -2147467263;
    }

    /// <summary>
    /// No shared memory is opened or read. strSharedMemID, nByteOffset and the timing arguments are
    /// ignored, so a negative offset or a zero sample count is not rejected on its own.
    /// </summary>
    internal static unsafe int AddSessionSamples(CSession* r, char* strParamID, double dfStartTime, int nSamples, double dfSampleTime, char* strSharedMemID, int nByteOffset)
    {
        return -2147467263;
    }

    internal static unsafe int AddSessionSharedSamples(CSession* r, char* strParamID, int nSamples, char* strSharedMemID, int nByteOffset)
    {
        return -2147467263;
    }

    /// <summary>
    /// *dCoverageCursor is not written.
    /// </summary>
    internal static unsafe int GetSessionCoverageCursor(CSession* r, double* dCoverageCursor)
    {
        return -2147467263;
    }

    internal static unsafe int GetSessionConstants(CSession* r, ISessionConstants** ppSessionConstants)
    {
        return -2147467263;
    }

    internal static unsafe int SaveSessionToPath(CSession* r, char* strPath)
    {
        return -2147467263;
    }

    internal static unsafe int GetSessionLastPacketTime(CSession* r, double* dLastPacketTime)
    {
        return -2147467263;
    }

    internal static unsafe int GetSessionVtsStatus(CSession* r, IVTSStatus** ppVTSStatus)
    {
        return -2147467263;
    }

    /// <summary>
    /// *hHandle is not written, so its value after the call is only what the caller passed in.
    /// </summary>
    internal static unsafe int GetSessionHandle(CSession* r, int* hHandle)
    {
        return -2147467263;
    }

    internal static unsafe int GetSessionConnection(CSession* r, char* strKey, char* strConnectionString, short* Result)
    {
        return -2147467263;
    }

    internal static unsafe int GetSessionConnections(CSession* r, tagVARIANT* astrKeys, tagVARIANT* astrConnectionStrings, short* Result)
    {
        return -2147467263;
    }

    internal static unsafe int CloseSession(CSession* r)
    {
        return -2147467263;
    }

    internal static unsafe int GetSessionDestination(CSession* r, __MIDL___MIDL_itf_ATLAS_0000_0048_0001* eComSessionDestination)
    {
        return -2147467263;
    }

    internal static unsafe int SetSessionConnectionType(CSession* r, char* strKey, char* strConnectionString, char* strTypeIdentifier)
    {
        return -2147467263;
    }

    /// <summary>
    /// None of the three char** outputs is assigned, so nothing is allocated that the caller would
    /// have to free.
    /// </summary>
    internal static unsafe int GetSessionIdentifiers(CSession* r, char** strKey, char** strConnectionString, char** strSessionIdentifier)
    {
        return -2147467263;
    }

    /// <summary>
    /// *pnAssociatedSsnNum stays unset, so the caller cannot use it to size pstrAssociatedSsn.
    /// </summary>
    internal static unsafe int GetAssociatedSessionSsns(CSession* r, tagVARIANT* pstrAssociatedSsn, int* pnAssociatedSsnNum)
    {
        return -2147467263;
    }

    internal static unsafe int InitSessions(CSessions* r)
    {
        return 0;
    }

    internal static unsafe void ReleaseSessions(CSessions* r)
    {
    }

    internal static unsafe int InitTimeBase(CTimeBase* r)
    {
        return 0;
    }

    internal static unsafe void ReleaseTimeBase(CTimeBase* r)
    {
    }

    /// <summary>
    /// Has no out parameter, so the int return is its only result, and that return is the constant
    /// -2147467263. GetTimeBaseEnd, GetTimeBaseMarker, GetTimeBaseInterval and GetTimeBaseCount
    /// have the same shape.
    /// </summary>
    internal static unsafe int GetTimeBaseStart(CTimeBase* r)
    {
        return -2147467263;
    }

    internal static unsafe int GetTimeBaseEnd(CTimeBase* r)
    {
        return -2147467263;
    }

    /// <summary>
    /// Neither the offset nor nLap is used in any computation. Any lap number, including 0 or a
    /// negative one, gives -2147467263.
    /// </summary>
    internal static unsafe int GetTimeFromEndLap(CTimeBase* r, double dfTimeFromEndLap, int nLap)
    {
        return -2147467263;
    }

    internal static unsafe int GetTimeBaseLapOffset(CTimeBase* r, double dfTimeFromEndLap, int nLap)
    {
        return -2147467263;
    }

    internal static unsafe int GetTimeFromSessionStart(CTimeBase* r, double dfTimeFromStartSession)
    {
        return -2147467263;
    }

    internal static unsafe int GetTimeFromSessionEnd(CTimeBase* r, double dfTimeFromEndSession)
    {
        return -2147467263;
    }

    /// <summary>
    /// Ignores the closure r. It resolves the managed time base from the service wrapper through
    /// GetManagedTimeBase, then calls SetTimeBaseFastestLap on it.
    /// </summary>
    internal static unsafe void SetFastestLapTimeBase(Lambdas.FastestLapClosure* r, msclr.TimeBaseHolder* service)
    {
        GetManagedTimeBase((ManagedTimeBaseRef*)service).SetTimeBaseFastestLap();
    }

    internal static unsafe int GetTimeBaseMarker(CTimeBase* r)
    {
        return -2147467263;
    }

    internal static unsafe int GetTimeBaseInterval(CTimeBase* r)
    {
        return -2147467263;
    }

    internal static unsafe int GetTimeBaseCount(CTimeBase* r)
    {
        return -2147467263;
    }

    /// <summary>
    /// A zero or negative dfDuration is not rejected separately. Every input gives -2147467263, and
    /// no range is added.
    /// </summary>
    internal static unsafe int AddTimeBaseLapRange(CTimeBase* r, double dfStart, double dfDuration, int nLap)
    {
        return -2147467263;
    }

    internal static unsafe int RemoveTimeBaseLapRange(CTimeBase* r, double dfStart, double dfDuration, int nLap)
    {
        return -2147467263;
    }

    internal static unsafe int AddTimeBaseRange(CTimeBase* r, double dfStart, double dfDuration)
    {
        return -2147467263;
    }

    internal static unsafe int RemoveTimeBaseRange(CTimeBase* r, double dfStart, double dfDuration)
    {
        return -2147467263;
    }

    /// <summary>
    /// nLayer is not validated, and dfStartTime may be later than dfEndTime without changing the
    /// result.
    /// </summary>
    internal static unsafe int SetTimeBaseLayerRange(CTimeBase* r, int nLayer, double dfStartTime, double dfEndTime)
    {
        return -2147467263;
    }

    /// <summary>
    /// Forwards the block to ReleaseAtlHandleP through a pointer cast. ReleaseAtlFwHandle,
    /// ReleaseAtlGrHandle, ReleaseAtlHbHandle, ReleaseHwHandle and ReleaseIaHandle follow the same
    /// pattern with their own release routines.
    /// </summary>
    internal static unsafe void ReleaseFoHandle(NativeBlock24B* r)
    {
        ReleaseAtlHandleP((ATL.AtlHandleP*)r);
    }

    /// <summary>
    /// Allocates a GCHandle with no target and writes its IntPtr, widened to 64 bits, into the
    /// block's first 8 bytes. It returns the same pointer so the call can be chained.
    /// ReleaseFqHandle later hands this block to FreeTimeBaseHolder.
    /// </summary>
    internal static unsafe NativeBlock8C* AllocateFqHandle(NativeBlock8C* r)
    {
        *(long*)r = (long)GCHandle.ToIntPtr(GCHandle.Alloc(null));
        return r;
    }

    /// <summary>
    /// Reinterprets a block set up by AllocateFqHandle as a TimeBaseHolder and passes it to
    /// FreeTimeBaseHolder.
    /// </summary>
    internal static unsafe void ReleaseFqHandle(NativeBlock8C* r)
    {
        FreeTimeBaseHolder((msclr.TimeBaseHolder*)r);
    }

    /// <summary>
    /// Service call state blocks go to DestroyServiceCallState. ReleaseStdIeHandle is the
    /// application counterpart and uses DestroyServiceCallStateApp.
    /// </summary>
    internal static unsafe void ReleaseStdFtHandle(StandardLayouts.OpaqueBlock30* r)
    {
        DestroyServiceCallState((StandardLayouts.ServiceCallState*)r);
    }

    internal static unsafe int InitLayer(CLayer* r)
    {
        return 0;
    }

    internal static unsafe void ReleaseLayer(CLayer* r)
    {
    }

    /// <summary>
    /// *nIndex is not written.
    /// </summary>
    internal static unsafe int GetLayerIndex(CLayer* r, int* nIndex)
    {
        return -2147467263;
    }

    internal static unsafe int GetLayerColor(CLayer* r, int* pnColorref)
    {
        return -2147467263;
    }

    internal static unsafe void ReleaseAtlFwHandle(ATL.AtlHandleW* r)
    {
        ReleaseAtlHandleWImpl((ATL.AtlHandleWImpl*)r);
    }

    internal static unsafe int InitLayers(CLayers* r)
    {
        return 0;
    }

    internal static unsafe void ReleaseLayers(CLayers* r)
    {
    }

    /// <summary>
    /// The async context shim, together with ReleaseStdGbHandle for the async result, follows the
    /// same cast-then-destroy pattern as the synchronous shims.
    /// </summary>
    internal static unsafe void ReleaseStdGaHandle(StandardLayouts.OpaqueBlock28* r)
    {
        DestroyNativeAsyncOperationContext((StandardLayouts.NativeAsyncOperationContext*)r);
    }

    internal static unsafe void ReleaseStdGbHandle(StandardLayouts.OpaqueBlock20* r)
    {
        DestroyNativeAsyncOperationResult((StandardLayouts.NativeAsyncOperationResult*)r);
    }

    internal static unsafe int InitSet(CSet* r)
    {
        return 0;
    }

    internal static unsafe void ReleaseSet(CSet* r)
    {
    }

    internal static unsafe int InitDisplay(CDisplay* r)
    {
        return 0;
    }

    internal static unsafe void ReleaseDisplay(CDisplay* r)
    {
    }

    /// <summary>
    /// *ppLayers is not assigned, so no interface pointer is returned that would need releasing.
    /// </summary>
    internal static unsafe int GetDisplayLayers(CDisplay* r, IDisplayLayers** ppLayers)
    {
        return -2147467263;
    }

    internal static unsafe int SetDisplayName(CDisplay* r, char* strName)
    {
        return -2147467263;
    }

    internal static unsafe int GetDisplayLayer(CDisplay* r, ILayer** ppLayer)
    {
        return -2147467263;
    }

    internal static unsafe int GetDisplayLayerIndex(CDisplay* r, int* nLayer)
    {
        return -2147467263;
    }

    /// <summary>
    /// nLayer is neither range-checked nor stored, so GetDisplayLayerIndex cannot observe it.
    /// </summary>
    internal static unsafe int SetDisplayLayerIndex(CDisplay* r, int nLayer)
    {
        return -2147467263;
    }

    internal static unsafe int GetDisplayActiveLink(CDisplay* r, EActiveLink* pLink)
    {
        return -2147467263;
    }

    /// <summary>
    /// eLink is never examined. Any EActiveLink value, including one outside the declared members,
    /// gives the same result.
    /// </summary>
    internal static unsafe int SetDisplayActiveLink(CDisplay* r, EActiveLink eLink)
    {
        return -2147467263;
    }

    internal static unsafe int SetDisplayLiveMode(CDisplay* r, short bLiveMode)
    {
        return -2147467263;
    }

    internal static unsafe int RefreshDisplay(CDisplay* r)
    {
        return -2147467263;
    }

    internal static unsafe int GetDisplayStayLive(CDisplay* r, short* bStayLive)
    {
        return -2147467263;
    }

    internal static unsafe int SetDisplayStayLive(CDisplay* r, short bStayLive)
    {
        return -2147467263;
    }

    internal static unsafe int SetDisplayPaused(CDisplay* r, short bPause)
    {
        return -2147467263;
    }

    internal static unsafe int GetDisplayOverlayLayers(CDisplay* r, IOverlayLayers** ppOverlayLayers)
    {
        return -2147467263;
    }

    internal static unsafe int ShowDisplayLayer(CDisplay* r, int nLayer)
    {
        return -2147467263;
    }

    internal static unsafe int HideDisplayLayer(CDisplay* r, int nLayer)
    {
        return -2147467263;
    }

    internal static unsafe int SetDisplayOverlayMode(CDisplay* r, short bOverlayMode)
    {
        return -2147467263;
    }

    /// <summary>
    /// Resolves the summary display from the service wrapper, then dereferences the closure to find
    /// the display. The closure's first 8 bytes hold an address, and the Display handle slot sits
    /// 24 + 8 = 32 bytes past that address. For example, if *r holds 0x2000, GetDisplayHandle reads
    /// the slot at 0x2020, and SnapShot receives that Display's Id. The slot must hold a live
    /// handle, since a value zeroed by FreeDisplayHandle makes GCHandle.FromIntPtr throw.
    /// </summary>
    internal static unsafe void SnapShotDisplay(Lambdas.SnapShotClosure* r, msclr.ManagedCallWrapperC* service)
    {
        ManagedSummaryDisplay summaryDisplay = GetManagedSummaryDisplay((NativeBlock8Q*)service);
        ZenteRix.Automation.Api.Models.ObjectId displayId = GetDisplayHandle((NativeBlock8T*)(*(long*)r + 24L + 8L)).Id;
        summaryDisplay.SnapShot(displayId);
    }

    /// <summary>
    /// Context half of operation B. ReleaseStdGqHandle handles the result half with the same
    /// cast-then-destroy pattern.
    /// </summary>
    internal static unsafe void ReleaseStdGpHandle(StandardLayouts.OpaqueBlock29* r)
    {
        DestroyNativeOperationBContext((StandardLayouts.NativeOperationBContext*)r);
    }

    internal static unsafe void ReleaseStdGqHandle(StandardLayouts.OpaqueBlock21* r)
    {
        DestroyNativeOperationBResult((StandardLayouts.NativeOperationBResult*)r);
    }

    internal static unsafe void ReleaseAtlGrHandle(ATL.AtlHandleG* r)
    {
        ReleaseAtlHandleGImpl((ATL.AtlHandleGImpl*)r);
    }

    internal static unsafe void ReleaseStdGsHandle(StandardLayouts.OpaqueBlock24* r)
    {
        DestroyNativeOperationCContext((StandardLayouts.NativeOperationCContext*)r);
    }

    internal static unsafe void ReleaseStdGtHandle(StandardLayouts.OpaqueBlock16* r)
    {
        DestroyNativeOperationCResult((StandardLayouts.NativeOperationCResult*)r);
    }

    /// <summary>
    /// Empty body, so releasing a displays collection frees nothing here.
    /// </summary>
    internal static unsafe void ReleaseDisplays(CDisplays* r)
    {
    }

    /// <summary>
    /// Resolves the managed workbook from the service wrapper and passes it the closure's first 8
    /// bytes as a raw 64-bit value. The GetSets, GetPages, GetLiveDistanceParameter and
    /// GetDefaultSetId bridges below have the same shape and call a different workbook method.
    /// </summary>
    internal static unsafe void GetDisplaysFromService(Lambdas.GetDisplaysClosure* r, msclr.ManagedCallWrapperF* service)
    {
        GetManagedWorkbook((ManagedWorkbookRef*)service).GetDisplays(*(long*)r);
    }

    /// <summary>
    /// strName is never read, so no lookup happens and *ppDisplay is left as passed.
    /// </summary>
    internal static unsafe int GetDisplayByName(CDisplays* r, char* strName, IDisplay** ppDisplay)
    {
        return -2147467263;
    }

    internal static unsafe int GetDisplayByAlias(CDisplays* r, char* strName, IDisplay** ppDisplay)
    {
        return -2147467263;
    }

    internal static unsafe int GetDisplayByPath(CDisplays* r, char* strPath, IDisplay** ppDisplay)
    {
        return -2147467263;
    }

    internal static unsafe void ReleaseStdGxHandle(StandardLayouts.OpaqueBlock31* r)
    {
        DestroyNativeOperationDContext((StandardLayouts.NativeOperationDContext*)r);
    }

    internal static unsafe void ReleaseStdGyHandle(StandardLayouts.OpaqueBlock22* r)
    {
        DestroyNativeOperationDResult((StandardLayouts.NativeOperationDResult*)r);
    }

    internal static unsafe void ReleaseGzHandle(NativeBlock8D* r)
    {
        FreeString((StringHandle*)r);
    }

    /// <summary>
    /// Displays collection blocks are torn down through DestroyDisplaysContext after the usual
    /// unchecked cast.
    /// </summary>
    internal static unsafe void ReleaseStdHaHandle(StandardLayouts.DisplaysBlock* r)
    {
        DestroyDisplaysContext((StandardLayouts.DisplaysContext*)r);
    }

    internal static unsafe int InitSets(CSets* r)
    {
        return 0;
    }

    internal static unsafe void ReleaseSets(CSets* r)
    {
    }

    /// <summary>
    /// Same bridge shape as GetDisplaysFromService, but it calls GetSets with the closure's first 8
    /// bytes.
    /// </summary>
    internal static unsafe void GetSetsFromService(Lambdas.GetSetsClosure* r, msclr.ManagedCallWrapperF* service)
    {
        GetManagedWorkbook((ManagedWorkbookRef*)service).GetSets(*(long*)r);
    }

    internal static unsafe void ReleaseAtlHbHandle(ATL.AtlHandleH* r)
    {
        ReleaseAtlHandleHImpl((ATL.AtlHandleHImpl*)r);
    }

    internal static unsafe void ReleaseHeHandle(NativeBlock8F* r)
    {
        FreeString((StringHandle*)r);
    }

    internal static unsafe void ReleaseStdHfHandle(StandardLayouts.SetsBlock* r)
    {
        DestroySetsContext((StandardLayouts.SetsContext*)r);
    }

    internal static unsafe int InitPage(CPage* r)
    {
        return 0;
    }

    internal static unsafe void ReleasePage(CPage* r)
    {
    }

    internal static unsafe void ReleaseStdHoHandle(StandardLayouts.OpaqueBlock25* r)
    {
        DestroyNativeOperationEContext((StandardLayouts.NativeOperationEContext*)r);
    }

    internal static unsafe void ReleaseStdHpHandle(StandardLayouts.OpaqueBlock17* r)
    {
        DestroyNativeOperationEResult((StandardLayouts.NativeOperationEResult*)r);
    }

    internal static unsafe void ReleasePages(CPages* r)
    {
    }

    /// <summary>
    /// Same bridge shape as GetDisplaysFromService, but it calls GetPages.
    /// </summary>
    internal static unsafe void GetPagesFromService(Lambdas.GetPagesClosure* r, msclr.ManagedCallWrapperF* service)
    {
        GetManagedWorkbook((ManagedWorkbookRef*)service).GetPages(*(long*)r);
    }

    internal static unsafe void ReleaseHsHandle(NativeBlock8G* r)
    {
        FreeString((StringHandle*)r);
    }

    internal static unsafe void ReleaseStdHtHandle(StandardLayouts.PagesBlock* r)
    {
        DestroyPagesContext((StandardLayouts.PagesContext*)r);
    }

    internal static unsafe int InitWorkbook(CWorkbook* r)
    {
        return 0;
    }

    internal static unsafe void ReleaseWorkbook(CWorkbook* r)
    {
    }

    /// <summary>
    /// Checks the out pointer first: a null ppDisplays returns -2147467261 before GetDisplayCount
    /// is reached. Otherwise it returns whatever GetDisplayCount gives for ppDisplays with the
    /// fixed argument 110. The workbook pointer r is not used.
    /// </summary>
    internal static unsafe int GetWorkbookDisplays(CWorkbook* r, IDisplays** ppDisplays)
    {
        if (ppDisplays == null)
        {
            return -2147467261;
        }
        return GetDisplayCount(ppDisplays, 110u);
    }

    /// <summary>
    /// Workbook bridge that passes the closure's first 8 bytes to GetLiveDistanceParameter.
    /// </summary>
    internal static unsafe void GetLiveDistanceParameterFromService(Lambdas.LiveDistanceParameterClosure* r, msclr.ManagedCallWrapperF* service)
    {
        GetManagedWorkbook((ManagedWorkbookRef*)service).GetLiveDistanceParameter(*(long*)r);
    }

    internal static unsafe int SetDistanceParameterId(CWorkbook* r, char* strDistanceParamID)
    {
        return -2147467263;
    }

    /// <summary>
    /// *strDistanceParamID is not assigned, so no string is handed back for the caller to free.
    /// </summary>
    internal static unsafe int GetDistanceParameterId(CWorkbook* r, char** strDistanceParamID)
    {
        return -2147467263;
    }

    /// <summary>
    /// Takes the ID to clear but never reads it.
    /// </summary>
    internal static unsafe int ClearDistanceParameterId(CWorkbook* r, char* strDistanceParamID)
    {
        return -2147467263;
    }

    internal static unsafe int GetSpeedParameterId(CWorkbook* r, char** strSpeedParamID)
    {
        return -2147467263;
    }

    internal static unsafe int SetSpeedParameterId(CWorkbook* r, char* strSpeedParamID)
    {
        return -2147467263;
    }

    internal static unsafe int GetGearParameterId(CWorkbook* r, char** strGearParamID)
    {
        return -2147467263;
    }

    internal static unsafe int SetGearParameterId(CWorkbook* r, char* strGearParamID)
    {
        return -2147467263;
    }

    internal static unsafe int GetThrottleParameterId(CWorkbook* r, char** strThrottleParamID)
    {
        return -2147467263;
    }

    internal static unsafe int SetThrottleParameterId(CWorkbook* r, char* strThrottleParamID)
    {
        return -2147467263;
    }

    internal static unsafe int GetRevsParameterId(CWorkbook* r, char** strRevsParamID)
    {
        return -2147467263;
    }

    internal static unsafe int SetRevsParameterId(CWorkbook* r, char* strRevsParamID)
    {
        return -2147467263;
    }

    internal static unsafe int GetLateralGParameterId(CWorkbook* r, char** strLateralGParamID)
    {
        return -2147467263;
    }

    internal static unsafe int SetLateralGParameterId(CWorkbook* r, char* strLateralGParamID)
    {
        return -2147467263;
    }

    internal static unsafe int GetWorkbookPath(CWorkbook* r, char** strPath)
    {
        return -2147467263;
    }

    internal static unsafe int SaveWorkbook(CWorkbook* r)
    {
        return -2147467263;
    }

    internal static unsafe int GetUserProperties(CWorkbook* r, IUserProperties** ppUserProperties)
    {
        return -2147467263;
    }

    internal static unsafe int GetUserPropertyByName(CWorkbook* r, char* strName, int unIndex)
    {
        return -2147467263;
    }

    /// <summary>
    /// strPath is not dereferenced, so no file is opened, and a null path gives the same code.
    /// </summary>
    internal static unsafe int OpenWorkbook(CWorkbook* r, char* strPath)
    {
        return -2147467263;
    }

    internal static unsafe int GetWorkbookCount(CWorkbook* r, int* plCount)
    {
        return -2147467263;
    }

    internal static unsafe int SaveWorkbookAs(CWorkbook* r, char* strName, char* strPath)
    {
        return -2147467263;
    }

    /// <summary>
    /// Same shape as GetWorkbookDisplays: a null ppPages returns -2147467261 at once. Otherwise
    /// GetPageCount runs with the fixed argument 134, and its code is returned.
    /// </summary>
    internal static unsafe int GetWorkbookPages(CWorkbook* r, IPages** ppPages)
    {
        if (ppPages == null)
        {
            return -2147467261;
        }
        return GetPageCount(ppPages, 134u);
    }

    /// <summary>
    /// Uses the closure's first 8 bytes as the address of an ObjectIdRef, unlike the plain workbook
    /// bridges that pass those bytes straight through. GetObjectId turns that address into a set id
    /// before AssociateSet is called.
    /// </summary>
    internal static unsafe void AssociateSetFromService(Lambdas.AssociateSetClosure* r, msclr.ManagedCallWrapperF* service)
    {
        ManagedWorkbook workbook = GetManagedWorkbook((ManagedWorkbookRef*)service);
        ZenteRix.Automation.Api.Models.ObjectId setId = GetObjectId((ObjectIdRef*)(*(long*)r));
        workbook.AssociateSet(setId);
    }

    internal static unsafe void ReleaseHwHandle(NativeBlock24C* r)
    {
        ReleaseAtlHandleX((ATL.AtlHandleX*)r);
    }

    /// <summary>
    /// Same path as RegisterSessionCallbacks but with selector 102, so the selector alone separates
    /// the two registrations.
    /// </summary>
    internal static unsafe int RegisterApplicationCallbacks(int bRegister)
    {
        return InvokeRegistrar(RegistrarModule, 102u, bRegister, 0L);
    }

    internal static unsafe void ReleaseApplication(CApplication* r)
    {
    }

    /// <summary>
    /// Resolves the managed application through GetManagedApplication and passes the closure's
    /// first 8 bytes to GetVersion as a raw value.
    /// </summary>
    internal static unsafe void GetApplicationVersionFromService(Lambdas.GetVersionClosure* r, msclr.ApplicationHolder* service)
    {
        GetManagedApplication((NativeBlock8K*)service).GetVersion(*(long*)r);
    }

    internal static unsafe int GetApplicationName(CApplication* r, char** pVal)
    {
        return -2147467263;
    }

    internal static unsafe int GetApplicationVbe(CApplication* r, IDispatch** VBE)
    {
        return -2147467263;
    }

    internal static unsafe int SetApplicationCheckMode(CApplication* r, ECheckMode eCheckMode)
    {
        return -2147467263;
    }

    internal static unsafe int GetLayerStreamName(CApplication* r, int nLayer, char** pstrStreamName)
    {
        return -2147467263;
    }

    /// <summary>
    /// None of the three outputs is written, and nLayer is not checked.
    /// </summary>
    internal static unsafe int GetLayerRecorderState(CApplication* r, int nLayer, short* bConnected, __MIDL___MIDL_itf_ATLAS_0000_0004_0001* eRecorderType, __MIDL___MIDL_itf_ATLAS_0000_0004_0002* eRecorderState)
    {
        return -2147467263;
    }

    internal static unsafe int GetSessionDetailsByPath(CApplication* r, char* strSessionPath, ISessionDetails** ppDetails)
    {
        return -2147467263;
    }

    internal static unsafe int GetSessionTimeRange(CApplication* r, char* strSessionPath, double* pdfStartTime, double* pdfEndTime)
    {
        return -2147467263;
    }

    internal static unsafe int GetSessionDetailsByKey(CApplication* r, char* strKey, char* strConnectionString, ISessionDetails** ppDetails)
    {
        return -2147467263;
    }

    /// <summary>
    /// *bFound is not set, so the caller cannot read it as either found or not found.
    /// </summary>
    internal static unsafe int HasLayer(CApplication* r, int nLayer, short* bFound)
    {
        return -2147467263;
    }

    internal static unsafe int IsLayerVisible(CApplication* r, int nLayer, short* bFound)
    {
        return -2147467263;
    }

    internal static unsafe void ReleaseIaHandle(NativeBlock24A* r)
    {
        ReleaseAtlHandleB((ATL.AtlHandleB*)r);
    }

    /// <summary>
    /// Same slot setup as AllocateFqHandle. An empty GCHandle is allocated, its IntPtr is written
    /// to the first 8 bytes, and the pointer is returned.
    /// </summary>
    internal static unsafe NativeBlock8B* AllocateIcHandle(NativeBlock8B* r)
    {
        *(long*)r = (long)GCHandle.ToIntPtr(GCHandle.Alloc(null));
        return r;
    }

    internal static unsafe void ReleaseStdIeHandle(StandardLayouts.OpaqueBlock23* r)
    {
        DestroyServiceCallStateApp((StandardLayouts.ServiceCallStateApp*)r);
    }

    /// <summary>
    /// Workbook bridge that passes the closure's first 8 bytes to GetDefaultSetId.
    /// </summary>
    internal static unsafe void GetDefaultSetIdFromService(Lambdas.DefaultSetIdClosure* r, msclr.ManagedCallWrapperF* service)
    {
        GetManagedWorkbook((ManagedWorkbookRef*)service).GetDefaultSetId(*(long*)r);
    }

    /// <summary>
    /// Reads the closure's first 8 bytes as the address of a SessionIdRef and converts it with
    /// GetSessionId before asking the application to remove that session. If the conversion throws,
    /// RemoveSession is never called.
    /// </summary>
    internal static unsafe void RemoveSessionFromService(Lambdas.RemoveSessionClosure* r, msclr.ApplicationHolder* service)
    {
        ManagedApplication application = GetManagedApplication((NativeBlock8K*)service);
        ZenteRix.Automation.Api.Models.SessionId sessionId = GetSessionId((SessionIdRef*)(*(long*)r));
        application.RemoveSession(sessionId);
    }

    /// <summary>
    /// Rebuilds the GCHandle from the 64-bit slot value and casts its target back to string[]. A
    /// slot allocated but never Set yields null. A slot zeroed by FreeStringArrayHandle makes
    /// GCHandle.FromIntPtr throw InvalidOperationException.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe string[] GetStringArrayHandle(StringArrayRef* r)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)r));
        return (string[])handle.Target;
    }

    /// <summary>
    /// Replaces the target of the existing handle in place. No new handle is allocated, so the slot
    /// value stays the same, and the previous array becomes collectable if nothing else refers to
    /// it. Returns r for chaining.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe StringArrayRef* SetStringArrayHandle(StringArrayRef* r, string[] value)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)r));
        handle.Target = value;
        return r;
    }

    /// <summary>
    /// Frees the handle, then zeroes the slot, in that order. After return the slot never holds the
    /// value of a freed handle, so a second call fails in FromIntPtr instead of freeing a stale
    /// handle.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeStringArrayHandle(StringArrayRef* r)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)r));
        handle.Free();
        *(long*)r = 0L;
    }

    /// <summary>
    /// Starts the slot lifecycle with a Normal handle whose target is null, to be filled later by
    /// SetStringArrayHandle. The previous 8 bytes are overwritten without being read, so the slot
    /// should be empty or freed beforehand.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe StringArrayRef* AllocateStringArrayHandle(StringArrayRef* r)
    {
        *(long*)r = (long)GCHandle.ToIntPtr(GCHandle.Alloc(null));
        return r;
    }

    /// <summary>
    /// Frees the handle in a page list slot and zeroes the slot. FreeJbHandle, FreeJgHandle and
    /// FreeJpHandle below use the same free-then-zero body for set, display and composite session
    /// list slots.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeIvHandle(PageListHandle* r)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)r));
        handle.Free();
        *(long*)r = 0L;
    }

    /// <summary>
    /// Casts the handle's target to Color. A target of another type throws InvalidCastException at
    /// this cast.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe ZenteRix.Automation.Api.Models.Color GetColorHandle(NativeBlock8R* r)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)r));
        return (ZenteRix.Automation.Api.Models.Color)handle.Target;
    }

    /// <summary>
    /// Frees the handle and zeroes the slot, after which GetColorHandle on this slot throws in
    /// FromIntPtr.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeColorHandle(NativeBlock8R* r)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)r));
        handle.Free();
        *(long*)r = 0L;
    }

    /// <summary>
    /// Creates an empty handle for a Color slot. The target stays null until something assigns it.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe NativeBlock8R* AllocateColorHandle(NativeBlock8R* r)
    {
        *(long*)r = (long)GCHandle.ToIntPtr(GCHandle.Alloc(null));
        return r;
    }

    /// <summary>
    /// Reads the Page held by the slot's handle. The slot must still hold the nonzero value written
    /// by AllocatePageHandle.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe ZenteRix.Automation.Api.Models.Page GetPageHandle(NativeBlock8W* r)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)r));
        return (ZenteRix.Automation.Api.Models.Page)handle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreePageHandle(NativeBlock8W* r)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)r));
        handle.Free();
        *(long*)r = 0L;
    }

    /// <summary>
    /// Overwrites the slot without reading it, so the slot should be empty or already freed when
    /// this is called.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe NativeBlock8W* AllocatePageHandle(NativeBlock8W* r)
    {
        *(long*)r = (long)GCHandle.ToIntPtr(GCHandle.Alloc(null));
        return r;
    }

    /// <summary>
    /// Set list counterpart of FreeIvHandle: it frees, then zeroes.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeJbHandle(SetListHandle* r)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)r));
        handle.Free();
        *(long*)r = 0L;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeJgHandle(DisplayListHandle* r)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)r));
        handle.Free();
        *(long*)r = 0L;
    }

    /// <summary>
    /// SnapShotDisplay calls this on a slot 32 bytes past an address taken from its closure, and it
    /// returns the Display held there.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe ZenteRix.Automation.Api.Models.Display GetDisplayHandle(NativeBlock8T* r)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)r));
        return (ZenteRix.Automation.Api.Models.Display)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeDisplayHandle(NativeBlock8T* r)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)r));
        handle.Free();
        *(long*)r = 0L;
    }

    /// <summary>
    /// Creates an empty handle for a Display slot, which the read in GetDisplayHandle needs before
    /// it can succeed.
    /// </summary>
    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe NativeBlock8T* AllocateDisplayHandle(NativeBlock8T* r)
    {
        *(long*)r = (long)GCHandle.ToIntPtr(GCHandle.Alloc(null));
        return r;
    }

    /// <summary>
    /// Reads the Set held by the slot's handle and casts it. A null target gives null.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe ZenteRix.Automation.Api.Models.Set GetSetHandle(NativeBlock8AD* r)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)r));
        return (ZenteRix.Automation.Api.Models.Set)handle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeSetHandle(NativeBlock8AD* r)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)r));
        handle.Free();
        *(long*)r = 0L;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe NativeBlock8AD* AllocateSetHandle(NativeBlock8AD* r)
    {
        *(long*)r = (long)GCHandle.ToIntPtr(GCHandle.Alloc(null));
        return r;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeJpHandle(CompositeSessionListHandle* r)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)r));
        handle.Free();
        *(long*)r = 0L;
    }

    /// <summary>
    /// Reads the CompositeSession held by the slot's handle. The slot must not have been zeroed by
    /// FreeCompositeSessionHandle.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe ZenteRix.Automation.Api.Models.CompositeSession GetCompositeSessionHandle(NativeBlock8S* r)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)r));
        return (ZenteRix.Automation.Api.Models.CompositeSession)handle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeCompositeSessionHandle(NativeBlock8S* r)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)r));
        handle.Free();
        *(long*)r = 0L;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe NativeBlock8S* AllocateCompositeSessionHandle(NativeBlock8S* r)
    {
        *(long*)r = (long)GCHandle.ToIntPtr(GCHandle.Alloc(null));
        return r;
    }

    /// <summary>
    /// Reads the slot and casts the target to TimeBase.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe ZenteRix.Automation.Api.Models.TimeBase GetTimeBaseHandle(NativeBlock8AE* r)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)r));
        return (ZenteRix.Automation.Api.Models.TimeBase)handle.Target;
    }

    /// <summary>
    /// Same body as GetTimeBaseHandle, so both return the same object for the same slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe ZenteRix.Automation.Api.Models.TimeBase GetTimeBaseHandleAlt(NativeBlock8AE* r)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)r));
        return (ZenteRix.Automation.Api.Models.TimeBase)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeTimeBaseHandle(NativeBlock8AE* r)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)r));
        handle.Free();
        *(long*)r = 0L;
    }

    /// <summary>
    /// Creates an empty handle for a TimeBase slot. It is paired with FreeTimeBaseHandle, which
    /// zeroes the slot after freeing.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe NativeBlock8AE* AllocateTimeBaseHandle(NativeBlock8AE* r)
    {
        *(long*)r = (long)GCHandle.ToIntPtr(GCHandle.Alloc(null));
        return r;
    }

    /// <summary>
    /// Returns the SessionBase[] held in the slot. An allocated but unset slot gives null rather
    /// than an empty array, so callers must handle both.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe ZenteRix.Automation.Api.Models.SessionBase[] GetSessionBaseArrayHandle(SessionBaseArrayRef* r)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)r));
        return (ZenteRix.Automation.Api.Models.SessionBase[])handle.Target;
    }
}
