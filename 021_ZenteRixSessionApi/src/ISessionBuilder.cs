namespace ZenteRixSessionApi
{
    /// <summary>
    /// An interface for storing parameter data into a session. There're two modes
    /// a session can stay in, committed and uncommitted.
    /// </summary>
    public interface ISessionBuilder
    {
        /// <summary>
        /// Add a group to this session
        /// </summary>
        /// <param name="group">Group</param>
        void AddGroup(Group group);

        /// <summary>
        /// Add a parameter to this session. 
        /// <list type="bullet">
        /// <item>In committed mode, this method will immediately write the parameter to the session. </item>
        /// <item>In uncommitted mode, this method will store the passed in parameter into its internal buffer and do some
        /// validity check. The parameters, channels, conversions, and groups in the buffer are only written to the session
        /// after <see cref="CommitParameters"/> is called.</item>
        /// </list>
        /// </summary>
        /// <param name="parameter">Parameter</param>
        void AddParameter(Parameter parameter);

        /// <summary>
        /// Returns a builder for a text timeseries parameter
        /// </summary>
        /// <param name="group">Group name of the parameter</param>
        /// <param name="name">Parameter name of the parameter</param>
        /// <returns>A <see cref="TextParameterBuilder"/> to configure the built parameter</returns>
        TextParameterBuilder BuildTextParameter(string group, string name);

        /// <summary>
        /// Returns a builder for a numeric timeseries parameter<br></br>
        /// NOTE: Bit resolution is deprecated in the rational parameter, please 
        /// use physical range instead. The lower bound of the range defines the offset 
        /// and the upper bound defines the shift. Please refer to the formula for calculation of 
        /// the final value of a parameter are
        /// <para>
        /// User-defined expressions combine operations using formula
        /// <code>
        /// final_value = [(raw_value * (shift - offset)) / (2^bits - 1)] + offset
        /// </code>
        /// </para> 
        /// The value (<code>raw_value</code>) logged by a MoTeC 12-bit CAN 
        /// expansion card is in the range <code>0</code> to <code>4095</code> 
        /// (i.e. it occupies 12 bits). It will be adjusted linearly to an 
        /// adjusted value (<code>final_value</code>).
        /// <br></br>
        /// <br></br>
        /// For example: if offset = <code>0.00</code> and shift = <code>10.00</code>, the raw signal 
        /// value of <code>0</code> maps to the adjusted value of <code>0.00</code> and the raw signal 
        /// value of <code>4095</code> is adjusted to the value of <code>10.00</code>. More important 
        /// examples are: a resistive sensor input on an ADL3 or ADL3 AP4, used without 
        /// a pull-up resistor. Voltages from zero to 5 volts would be associated with 
        /// resistances from infinity to 50 Ohms.
        /// 
        /// </summary>
        /// <param name="group">Group name of the parameter</param>
        /// <param name="name">Parameter name of the parameter</param>
        /// <param name="physicalRange">A range of possible values of the parameter. Example: 0 to 1.0 inches</param>
        /// <returns>A <see cref="RationalParameterBuilder"/> to configure the built parameter</returns>
        /// <exception cref="System.ArgumentNullException">if physicalRange is null</exception>
        RationalParameterBuilder BuildRationalParameter(string group, string name, Range physicalRange);

        /// <summary>
        /// In committed mode, this method serves as a NO-OP since all parameter/group/conversions 
        /// are written immediately when they are committed. 
        /// In uncommitted mode, this method will commit (i.e. write) all 
        /// the parameter written into the builder (with <see cref="AddParameter"/>) and its internal 
        /// buffers (<see cref="IChannelBuilder.OnPeriodicChannel"/>)
        /// </summary>
        void CommitParameters();

        /// <summary>
        /// Whether the session is in the committed mode
        /// </summary>
        bool Committed { get; }

        /// <summary>
        /// The channel number of the next periodic channel to be created
        /// </summary>
        uint NextChannelNumber { get; set; }
    }
}
