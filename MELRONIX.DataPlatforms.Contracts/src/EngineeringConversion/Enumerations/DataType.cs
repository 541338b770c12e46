namespace MELRONIX.DataPlatforms.Contracts.EngineeringConversion.Enumerations
{
    /// <summary>
    /// How a parameter's raw value is stored in a logged row.
    /// </summary>
    public enum DataType
    {
        STRING,
        CHAR,
        DATE_TIME,
        UINT32,
        INT32,
        UINT16,
        INT16,
        FLOAT,
        DOUBLE
    }
}
