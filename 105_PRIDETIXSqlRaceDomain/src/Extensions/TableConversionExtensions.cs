/*
 * Fluent setters for a table conversion, each returning the same instance. RawValues runs the
 * duplicate check before assigning, so if the check throws, the values are not stored.
 */
namespace PRIDETIX.SqlRace.Domain.Extensions;

public static class TableConversionExtensions
{
    public static TableConversion RawValues(this TableConversion self, double[] values)
    {
        self.CheckRawDataForDuplicates(values);

        self.RawValues = values;

        return self;
    }

    public static TableConversion CalibratedValues(this TableConversion self, double[] values)
    {
        self.CalibratedValues = values;

        return self;
    }

    public static TableConversion Interpolated(this TableConversion self, bool interpolated)
    {
        self.Interpolated = interpolated;

        return self;
    }
}
