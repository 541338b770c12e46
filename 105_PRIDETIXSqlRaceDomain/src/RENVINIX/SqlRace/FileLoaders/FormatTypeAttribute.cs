using System;

namespace RENVINIX.SqlRace.FileLoaders;

/// <summary>
/// Names the format definition type to use for binary data in the format.
/// </summary>
public class FormatTypeAttribute : Attribute
{
    /// <summary>   
    /// The format definition type that should be used for binary data in the format. 
    /// </summary>
    public Type Type;

    public FormatTypeAttribute(Type type)
    {
        Type = type;
    }
}
