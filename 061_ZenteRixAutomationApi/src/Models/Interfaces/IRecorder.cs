/*
 * COM-visible recorder settings and status: identity, data source, database engine, persistence
 * level, colour, recording flags and a RecorderState. Several bools overlap RecorderState, and
 * nothing here keeps them consistent with it.
 */
using System.Runtime.InteropServices;
using ZenteRix.Automation.Api.Enums;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "69176740-5B68-4A89-8B0A-A8BA55F225F4" )]
    public interface IRecorder
    {
        bool AutoExportSessionsEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// The Available flags report whether a record mode can be used, apart from the Enabled
        /// flags that switch it on.
        /// </summary>
        bool AutoRecordAvailable
        {
            get;
            set;
        }

        bool AutoRecordEnabled
        {
            get;
            set;
        }

        string DataSource
        {
            get;
            set;
        }

        /// <summary>
        /// DbEngine is a free-form string, not an enum.
        /// </summary>
        string DbEngine
        {
            get;
            set;
        }

        bool DeleteRecordedSessionOnClose
        {
            get;
            set;
        }

        bool Enabled
        {
            get;
            set;
        }

        ObjectId Id
        {
            get;
            set;
        }

        int Index
        {
            get;
            set;
        }

        /// <summary>
        /// IsIdle and IsRecording are separate settable bools, so both may be true or both false
        /// regardless of RecorderState.
        /// </summary>
        bool IsIdle
        {
            get;
            set;
        }

        bool IsInitialised
        {
            get;
            set;
        }

        bool IsRecording
        {
            get;
            set;
        }

        bool ManualRecordAvailable
        {
            get;
            set;
        }

        string Name
        {
            get;
            set;
        }

        /// <summary>
        /// PersistenceLevel defines only 1 and 2, so an unset default of 0 matches no named value.
        /// </summary>
        PersistenceLevel PersistenceLevel
        {
            get;
            set;
        }

        bool PromoteToPrimary
        {
            get;
            set;
        }

        Color RecorderColor
        {
            get;
            set;
        }

        /// <summary>
        /// RecorderState holds one value from 0 to 4 and is not flagged.
        /// </summary>
        RecorderState RecorderState
        {
            get;
            set;
        }

        /// <summary>
        /// RegistrationId is a string, unlike the ObjectId Id above.
        /// </summary>
        string RegistrationId
        {
            get;
            set;
        }

        string SessionIdentifierText
        {
            get;
            set;
        }
    }
}
