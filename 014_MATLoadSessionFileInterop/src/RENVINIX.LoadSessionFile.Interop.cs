/*
 * These are plain data classes describing a loaded session: laps, markers, details, constants,
 * parameters, channels, conversions, events, errors, applications and unlock lists.
 * LoadSessionFileInterop holds a pointer to a native CMATLoadSessionFileApp and passes it to
 * Module1 functions. GetConfiguration makes one native call with the filter flag, then hands a
 * single SessionInformation instance to a fixed sequence of fill methods and returns it.
 * SessionObject and SessionInformation expose their fields through virtual get/set properties, and
 * their collections start out empty rather than null. Dispose on each class follows the
 * Dispose(bool) pattern: only the disposing path does work.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace MATLoadSessionFileInterop
{
    /// <summary>
    /// A mutable lap record. The empty constructor leaves every field at its default (0, null or
    /// false), so a consumer must allow for a lap that was never filled in.
    /// </summary>
    internal class SessionLap
    {
        public long lapStartTime;
        public long lapEndTime;
        public int lapNumber;
        public byte lapTriggerSource;
        public string lapName;
        public bool countForFastestLap;

        public SessionLap()
        {
        }
    }
    /// <summary>
    /// A name/value pair held as two strings; both stay null until they are assigned.
    /// </summary>
    internal class SessionDetail
    {
        public string sessionDetailName;
        public string sessionDetailValue;

        public SessionDetail()
        {
        }
    }
    /// <summary>
    /// isInSession defaults to false, so a constant whose flag was never set counts as not in
    /// session.
    /// </summary>
    internal class SessionConstant
    {
        public string name;
        public string value;
        public bool isInSession;

        public SessionConstant()
        {
        }
    }
    /// <summary>
    /// markerType defaults to whichever MarkerType member has the value 0 until it is assigned.
    /// </summary>
    internal class SessionMarker
    {
        public long timeStamp;
        public MarkerType markerType;
        public string message;
        public string statusText;

        public SessionMarker()
        {
        }
    }
    /// <summary>
    /// Carries the same string kind of raw parameter id as ParameterDetail.paramRawParamId, and
    /// ParameterDetail holds a list of these records.
    /// </summary>
    internal class Channel
    {
        public uint channelId;
        public string rawParamId;
        public DataType paramDataType;
        public long sInterval;
        public DataSource paramDataSource;

        public Channel()
        {
        }
    }
    /// <summary>
    /// The list fields paramGroupIdentifiers and paramChannels start null, unlike the collections
    /// in SessionInformation, so code that adds to them must create them first.
    /// </summary>
    internal class ParameterDetail
    {
        public string paramIdentifier;
        public string paramName;
        public string paramDescription;
        public string paramFormatOverride;
        public double paramMaximumValue;
        public double paramMinimumValue;
        public double paramWarningMaximumValue;
        public double paramWarningMinimumValue;
        public bool paramRDA;
        public double paramValueOffset;
        public string paramConversionIdentifier;
        public List<string> paramGroupIdentifiers;
        public string paramRawParamId;
        public uint paramDataBitMask;
        public uint paramBitOperation;
        /// <summary>
        /// This has the same DataType enum as Channel.paramDataType, but nothing here keeps the
        /// parameter's type and its channels' types in step.
        /// </summary>
        public DataType paramDataType;
        public uint paramErrorBitMask;
        public List<Channel> paramChannels;
        public string paramApplicationGroupName;
        public int paramByteOrder;

        public ParameterDetail()
        {
        }
    }
    /// <summary>
    /// This repeats ParameterDetail's display, limit, offset and conversion fields, and adds a
    /// formula string and units. It has no raw id, bit masks, byte order or channel list.
    /// </summary>
    internal class VirtualParameter
    {
        public string vParamFormula;
        public string vParamIdentifier;
        public string vParamName;
        public string vParamDescription;
        public string vParamFormatOverride;
        public double vParamMaximumValue;
        public double vParamMinimumValue;
        public double vParamWarningMaximumValue;
        public double vParamWarningMinimumValue;
        public bool vParamRDA;
        public double vParamValueOffset;
        public string vParamConversionIdentifier;
        public List<string> vParamGroupIdentifiers;
        public string vParamUnits;

        public VirtualParameter()
        {
        }
    }
    /// <summary>
    /// Holds six independent double coefficients plus name, units and format strings; nothing in
    /// this class applies them.
    /// </summary>
    internal class RationalConversion
    {
        public string rationalConversionName;
        public string rationalConversionUnits;
        public string rationalConversionFormat;
        public double rationalConversionCoeff1;
        public double rationalConversionCoeff2;
        public double rationalConversionCoeff3;
        public double rationalConversionCoeff4;
        public double rationalConversionCoeff5;
        public double rationalConversionCoeff6;

        public RationalConversion()
        {
        }
    }
    /// <summary>
    /// textConversionValueCount is stored apart from the two arrays, and nothing here makes it
    /// equal either array's length. Readers should bound loops by the actual array lengths.
    /// </summary>
    internal class TextConversion
    {
        public string textConversionName;
        public string textConversionUnits;
        public string textConversionFormat;
        public int textConversionValueCount;
        /// <summary>
        /// This array pairs by index with textConversionValuesString; both arrays are null until
        /// assigned.
        /// </summary>
        public double[] textConversionValues;
        public string[] textConversionValuesString;
        public string textConversionDefaultValue;

        public TextConversion()
        {
        }
    }
    /// <summary>
    /// Raw and calibrated arrays are meant to be read by the same index, with
    /// tableConversionValueCount kept separately; no code here checks that the three agree.
    /// </summary>
    internal class TableConversion
    {
        public string tableConversionName;
        public string tableConversionUnits;
        public string tableConversionFormat;
        public int tableConversionValueCount;
        public double[] tableConversionRawValues;
        public double[] tableConversionCalibratedValues;
        public bool tableConversionInterpolated;

        public TableConversion()
        {
        }
    }
    /// <summary>
    /// The formulaConversion field holds the formula text itself, beside the name, units and format
    /// strings that the other conversion kinds also carry.
    /// </summary>
    internal class FormulaConversion
    {
        public string formulaConversionName;
        public string formulaConversionUnits;
        public string formulaConversionFormat;
        public string formulaConversion;

        public FormulaConversion()
        {
        }
    }
    /// <summary>
    /// Three conversion strings sit beside an id and a priority, both held as ushort.
    /// </summary>
    internal class EventDefinition
    {
        public ushort eventId;
        public string eventDescription;
        public string eventAppName;
        public ushort eventPriority;
        public string eventConv1;
        public string eventConv2;
        public string eventConv3;

        public EventDefinition()
        {
        }
    }
    /// <summary>
    /// eventInstanceId has the same ushort type as EventDefinition.eventId. The three raw values
    /// match the three conversion strings there in count.
    /// </summary>
    internal class EventInstance
    {
        public long eventInstanceTimestamp;
        public string eventInstanceAppName;
        public ushort eventInstanceId;
        public ushort eventInstanceRawVal1;
        public ushort eventInstanceRawVal2;
        public ushort eventInstanceRawVal3;

        public EventInstance()
        {
        }
    }
    /// <summary>
    /// errorBit is a single byte, beside two strings that name the current-error and logged-error
    /// parameters.
    /// </summary>
    internal class ErrorDefinition
    {
        public string errorGroupId;
        public string errorCurrentErrorParam;
        public string errorLoggedErrorParam;
        public string errorName;
        public string errorDescription;
        public byte errorBit;

        public ErrorDefinition()
        {
        }
    }
    /// <summary>
    /// ownerId is a uint, the same type as the keys of SessionInformation.Apps.
    /// </summary>
    internal class Application
    {
        public string appName;
        public uint ownerId;
        public bool supportsRDA;
        public string checksum;

        public Application()
        {
        }
    }
    /// <summary>
    /// unlockedTo stays null until it is assigned, so it must be created before ids can be added.
    /// </summary>
    internal class UnlockedParameter
    {
        public string parameterType;
        public string parameterName;
        public List<uint> unlockedTo;

        public UnlockedParameter()
        {
        }
    }
    /// <summary>
    /// createdOn defaults to DateTime.MinValue when it is never set, and unlockedParameters starts
    /// null.
    /// </summary>
    internal class ParameterUnlockList
    {
        public string createdBy;
        public DateTime createdOn;
        public uint appId;
        public string checksum;
        public string fileName;
        public uint ownerId;
        public List<UnlockedParameter> unlockedParameters;

        public ParameterUnlockList()
        {
        }
    }
    internal partial class LoadSessionFileInterop : IDisposable
    {
        /// <summary>
        /// The raw native object handed to every Module1 call in this class. The managed class does
        /// not track its lifetime except through Dispose.
        /// </summary>
        internal unsafe CMATLoadSessionFileApp* m_pSessionLoadApp;

        /// <summary>
        /// Passes the flag straight to the native object; the U1 marshalling sends the bool as a
        /// single byte.
        /// </summary>
        internal unsafe void LogMessages([MarshalAs(UnmanagedType.U1)] bool logMessageFlag)
        {
            Module1.cbu(m_pSessionLoadApp, logMessageFlag);
            // Keeps this wrapper reachable until the native call has returned, so it cannot be
            // collected while its pointer is still in use.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Works through a pointer to the caller's string, so the trimmed path is written back into
        /// the caller's variable. For example, "  C:\s.ssn  " becomes "C:\s.ssn".
        /// </summary>
        internal unsafe void ValidateFilePath(string* filePath)
        {
            // This check runs before trimming, so a whitespace-only path passes it, trims to "",
            // and then fails the File.Exists test, which throws FileNotFoundException instead.
            if (string.IsNullOrEmpty(*filePath))
            {
                throw new ArgumentNullException(*filePath, "File Path is null or empty.");
            }
            // The trimmed value replaces the caller's string before the existence test. The
            // caller's string is therefore already changed even when the method then throws.
            string text = *filePath;
            *filePath = text.Trim();
            if (!File.Exists((*filePath).Trim()))
            {
                // The exception carries the trimmed path as its file name.
                throw new FileNotFoundException("File does not exist.", *filePath);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The native call with the filter flag runs before any fill method, and each fill method
        /// then adds its own category to the same sessionInformation object. If any step throws,
        /// the partly filled object is never returned.
        /// </summary>
        internal unsafe ISessionInformation GetConfiguration([MarshalAs(UnmanagedType.U1)] bool bFilterLocked)
        {
            ISessionInformation sessionInformation = new SessionInformation();
            Module1.cbp(m_pSessionLoadApp, bFilterLocked);
            GetParameters(sessionInformation);
            GetVirtualParameters(sessionInformation);
            GetChannels(sessionInformation);
            GetAppGroupsAndIds(sessionInformation);
            GetUnlockLists(sessionInformation);
            GetRationalConversions(sessionInformation);
            GetTextConversions(sessionInformation);
            GetTableConversions(sessionInformation);
            GetFormulaConversions(sessionInformation);
            GetEventDefinitions(sessionInformation);
            GetEventInstances(sessionInformation);
            GetErrorDefinitions(sessionInformation);
            return sessionInformation;
        }

        /// <summary>
        /// The default overload passes false for the filter flag.
        /// </summary>
        internal ISessionInformation GetConfiguration()
        {
            return GetConfiguration(bFilterLocked: false);
        }

        /// <summary>
        /// Only a call with disposing set to true reaches cek; a call with false does nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                cek();
            }
        }

        /// <summary>
        /// The explicit Dispose path, which also suppresses finalization for this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
    /// <summary>
    /// A property bag for session-level data. The collections start empty, so reads are non-null
    /// until a setter replaces them.
    /// </summary>
    internal class SessionObject : ISessionObject, IDisposable
    {
        private uint ownerId;
        private long sessionStartTime;
        private long sessionEndTime;
        private long sessionFastestSqlLap;
        private string sessionType;
        /// <summary>
        /// Each instance gets its own empty list, so SessionLaps.Add works at once without setup.
        /// </summary>
        private List<SessionLap> sessionLaps = new List<SessionLap>();
        private List<SessionMarker> sessionMarkers = new List<SessionMarker>();
        private List<SessionDetail> sessionDetails = new List<SessionDetail>();
        private DateTime sessionCreatedDateTime;
        private List<SessionConstant> sessionConstants = new List<SessionConstant>();

        public SessionObject()
        {
        }

        private void Cleanup()
        {
        }

        public virtual uint OwnerId
        {
            get
            {
                return ownerId;
            }
            set
            {
                ownerId = value;
            }
        }

        public virtual long StartTime
        {
            get
            {
                return sessionStartTime;
            }
            set
            {
                sessionStartTime = value;
            }
        }

        public virtual long EndTime
        {
            get
            {
                return sessionEndTime;
            }
            set
            {
                sessionEndTime = value;
            }
        }

        public virtual long FastestSqlLap
        {
            get
            {
                return sessionFastestSqlLap;
            }
            set
            {
                sessionFastestSqlLap = value;
            }
        }

        public virtual string SessionType
        {
            get
            {
                return sessionType;
            }
            set
            {
                sessionType = value;
            }
        }

        /// <summary>
        /// The setter replaces the list reference outright. Assigning null makes later reads return
        /// null, and earlier callers keep the old list.
        /// </summary>
        public virtual List<SessionLap> SessionLaps
        {
            get
            {
                return sessionLaps;
            }
            set
            {
                sessionLaps = value;
            }
        }

        public virtual List<SessionMarker> SessionMarkers
        {
            get
            {
                return sessionMarkers;
            }
            set
            {
                sessionMarkers = value;
            }
        }

        public virtual List<SessionDetail> SessionDetails
        {
            get
            {
                return sessionDetails;
            }
            set
            {
                sessionDetails = value;
            }
        }

        /// <summary>
        /// This returns DateTime.MinValue until a value is assigned.
        /// </summary>
        public virtual DateTime CreatedDateTime
        {
            get
            {
                return sessionCreatedDateTime;
            }
            set
            {
                sessionCreatedDateTime = value;
            }
        }

        public virtual List<SessionConstant> SessionConstants
        {
            get
            {
                return sessionConstants;
            }
            set
            {
                sessionConstants = value;
            }
        }

        /// <summary>
        /// Dispose(true) calls Cleanup; false does nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Cleanup();
            }
        }

        /// <summary>
        /// Suppresses finalization after cleanup and keeps the object alive until that point.
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
    /// <summary>
    /// The container that GetConfiguration fills. Most categories are keyed by string and hold a
    /// list per key, so one key can map to several entries. Apps and UnlockLists hold one value per
    /// key instead.
    /// </summary>
    internal class SessionInformation : ISessionInformation, IDisposable
    {
        /// <summary>
        /// Every dictionary starts empty, so the fill methods can add to it directly.
        /// </summary>
        private Dictionary<string, List<ParameterDetail>> parameterDetails = new Dictionary<string, List<ParameterDetail>>();
        private List<VirtualParameter> virtualParameters = new List<VirtualParameter>();
        private Dictionary<string, List<Channel>> channels = new Dictionary<string, List<Channel>>();
        private Dictionary<string, List<RationalConversion>> rationalConversions = new Dictionary<string, List<RationalConversion>>();
        private Dictionary<string, List<TextConversion>> textConversions = new Dictionary<string, List<TextConversion>>();
        private Dictionary<string, List<TableConversion>> tableConversions = new Dictionary<string, List<TableConversion>>();
        private Dictionary<string, List<FormulaConversion>> formulaConversions = new Dictionary<string, List<FormulaConversion>>();
        /// <summary>
        /// Keyed by uint rather than string, so it is looked up by numeric id.
        /// </summary>
        private Dictionary<uint, Application> apps = new Dictionary<uint, Application>();
        private Dictionary<string, List<EventDefinition>> eventDefinitions = new Dictionary<string, List<EventDefinition>>();
        private Dictionary<string, List<EventInstance>> eventInstances = new Dictionary<string, List<EventInstance>>();
        private Dictionary<string, List<ErrorDefinition>> errorDefinitions = new Dictionary<string, List<ErrorDefinition>>();
        /// <summary>
        /// Holds a single ParameterUnlockList per key, not a list.
        /// </summary>
        private Dictionary<string, ParameterUnlockList> unlockLists = new Dictionary<string, ParameterUnlockList>();

        public SessionInformation()
        {
        }

        private void Cleanup()
        {
        }

        /// <summary>
        /// The setter swaps the whole dictionary reference, and assigning null makes later reads
        /// return null.
        /// </summary>
        public virtual Dictionary<string, List<ParameterDetail>> Parameters
        {
            get
            {
                return parameterDetails;
            }
            set
            {
                parameterDetails = value;
            }
        }

        public virtual List<VirtualParameter> VirtualParameters
        {
            get
            {
                return virtualParameters;
            }
            set
            {
                virtualParameters = value;
            }
        }

        public virtual Dictionary<string, List<Channel>> Channels
        {
            get
            {
                return channels;
            }
            set
            {
                channels = value;
            }
        }

        public virtual Dictionary<string, List<RationalConversion>> RationalConversions
        {
            get
            {
                return rationalConversions;
            }
            set
            {
                rationalConversions = value;
            }
        }

        public virtual Dictionary<string, List<TextConversion>> TextConversions
        {
            get
            {
                return textConversions;
            }
            set
            {
                textConversions = value;
            }
        }

        public virtual Dictionary<string, List<TableConversion>> TableConversions
        {
            get
            {
                return tableConversions;
            }
            set
            {
                tableConversions = value;
            }
        }

        public virtual Dictionary<string, List<FormulaConversion>> FormulaConversions
        {
            get
            {
                return formulaConversions;
            }
            set
            {
                formulaConversions = value;
            }
        }

        public virtual Dictionary<uint, Application> Apps
        {
            get
            {
                return apps;
            }
            set
            {
                apps = value;
            }
        }

        public virtual Dictionary<string, List<EventDefinition>> EventDefinitions
        {
            get
            {
                return eventDefinitions;
            }
            set
            {
                eventDefinitions = value;
            }
        }

        public virtual Dictionary<string, List<EventInstance>> EventInstances
        {
            get
            {
                return eventInstances;
            }
            set
            {
                eventInstances = value;
            }
        }

        public virtual Dictionary<string, List<ErrorDefinition>> ErrorDefinitions
        {
            get
            {
                return errorDefinitions;
            }
            set
            {
                errorDefinitions = value;
            }
        }

        public virtual Dictionary<string, ParameterUnlockList> UnlockLists
        {
            get
            {
                return unlockLists;
            }
            set
            {
                unlockLists = value;
            }
        }

        /// <summary>
        /// Only the disposing path calls Cleanup.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Cleanup();
            }
        }
        /// <summary>
        /// Suppresses finalization once Dispose(true) has run.
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
