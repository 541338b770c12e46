namespace SELNEVO.Configuration
{
    /// <summary>
    /// Type of the Parameter. Either Parameter or VirtualParameter.
    /// </summary>
    public enum ParameterType
    {
        /// <summary>
        /// A normal Parameter. All history information is collected for standard Parameters.
        /// A standard Parameter is generally a value that is sent directly from the spacecraft
        /// that requires little or no conversion in order to display (eg. voltage / temperature).
        /// This Parameter type generally has a TaskedFunction, however, the TaskedFunction
        /// would typically only contain a Conversion object in this case.
        /// An example of this type of Parameter is 'RW1_MOTOR_ENCODER_HARDWARE.
        /// </summary>
        StandardParameter = 0,

        /// <summary>
        /// A VirtualParameter cannot be sent via telementry by the spacecraft and therefore
        /// requires a function to calculate the value.
        /// </summary>
        VirtualParameter = 1
    }
}
