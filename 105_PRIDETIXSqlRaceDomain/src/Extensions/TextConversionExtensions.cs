/*
 * Fluent setters for a text conversion, each assigning one property and returning the same
 * instance so calls can be chained; no value is checked.
 */
namespace PRIDETIX.SqlRace.Domain.Extensions;

public static class TextConversionExtensions
{
    public static TextConversion Values(this TextConversion self, double[] values)
    {
        self.Values = values;
        return self;
    }

    public static TextConversion StringValues(this TextConversion self, string[] values)
    {
        self.StringValues = values;
        return self;
    }

    public static TextConversion DefaultValue(this TextConversion self, string defaultValue)
    {
        self.DefaultValue = defaultValue;
        return self;
    }


}
