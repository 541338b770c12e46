namespace ZenteRixSessionApi
{
    /// <summary>
    /// Session items that're accepted by MoTeC ATLAS software. 
    /// <para></para>
    /// NOTE: Additional name-value entries can be written to the session. However, they 
    /// might not be parsed by the MoTeC ATLAS software.
    /// <para></para>
    /// NOTE: Each value must have a length less than the null terminator.
    /// </summary>
    public static class SessionItems
    {
        /// <summary>
        /// Name of the car. 
        /// </summary>
        public const string Car = "Car";

        /// <summary>
        /// Chassis number of the car, eg 123. 
        /// </summary>
        public const string ChassisNumber = "Chassis id";

        /// <summary>
        /// Name of the circuit, eg, Mondello.
        /// </summary>
        public const string CircuitName = "Circuit";

        /// <summary>
        /// createdAt. 
        /// **NOTE:  The date of recording should not be manually set, ATLAS 
        /// will create this value automatically when the session is closed, 
        /// so don't worry about what value to set this as.
        /// </summary>
        public const string DateRecorded = "Date of recording";

        /// <summary>
        /// Name of the driver 
        /// </summary>
        public const string DriverName = "Driver";

        /// <summary>
        /// Serial number of the ECU
        /// </summary>
        public const string ECUSerialNo = "ECU Serial No.";

        /// <summary>
        /// Version of the ECU, eg. 1.2.3. 
        /// **NOTE:  The ECU version should not be manually set, 
        /// ATLAS will create this value automatically. In this case, DO 
        /// NOT set this value.
        /// </summary>
        public const string ECUVersion = "ECU Version";

        /// <summary>
        /// Some notes about the session. Normally may be omitted.
        /// </summary>
        public const string ExtraNotes = "Extra notes";

        /// <summary>
        /// **NOTE:  Array entry, semicolon separated, eg. 500, 500. This value matches 
        /// the trigger offset of the current lap. When laps are trimmed, a new value should be 
        /// requested to match the current set.
        /// </summary>
        public const string LapTriggerOffset = "Lap Trigger Offset";

        /// <summary>
        /// Note 1 of the session. Normally may be omitted.
        /// </summary>
        public const string Notes1 = "Note 1";

        /// <summary>
        /// Note 2 of the session. Normally may be omitted.
        /// </summary>
        public const string Notes2 = "Note 2";

        /// <summary>
        /// **NOTE: Array entry, semicolon separated, eg. 252, 252. The trigger must match the current 
        /// set of active laps, and the value should be refreshed when the set is changed.
        /// </summary>
        public const string PitLaneTrigger = "Pit Lane Trigger";

        /// <summary>
        /// The name of the race or test session.
        /// </summary>
        public const string Race = "Race/Test";

        /// <summary>
        /// **NOTE: If you don't know what to use, suggest using the event number when it was recorded. 
        /// Please do not use something generic like Session 1.
        /// </summary>
        public const string Session = "Session id";

        /// <summary>
        /// This is optional. It may contain useful information about the session
        /// </summary>
        public const string SessionDescription = "Session Description";

        /// <summary>
        /// **NOTE: If you don't have the field, suggest using Dry, or Wet, and if you're really not sure, set it to Unknown. 
        /// </summary>
        public const string Weather = "Weather";
    }
}
