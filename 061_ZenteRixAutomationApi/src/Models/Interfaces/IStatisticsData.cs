/*
 * COM-visible result of statistics over a parameter. It holds the values named by StatisticOption
 * along with running sums, the sample count, regression results, and the time and status of the
 * minimum and maximum. Each member hidden from COM has an int or double Vba member beside it.
 * Every value is stored separately, and nothing here derives one from another.
 */
using System.Runtime.InteropServices;
using ZenteRix.Automation.Api.Enums;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "97A2162C-A557-48D0-AF5F-935FF55655DF" )]
    public interface IStatisticsData
    {
        double AbsoluteMean
        {
            get;
            set;
        }

        double Delta
        {
            get;
            set;
        }

        double EndValue
        {
            get;
            set;
        }

        double GeometricMeanValue
        {
            get;
            set;
        }

        double Maximum
        {
            get;
            set;
        }

        /// <summary>
        /// MaximumStatus and MinimumStatus are DataStatusType flags hidden from COM; the int Vba
        /// members beside them widen the ushort flags for COM clients.
        /// </summary>
        [ComVisible( false )]
        DataStatusType MaximumStatus
        {
            get;
            set;
        }

        int MaximumStatusVba
        {
            get;
            set;
        }

        /// <summary>
        /// Hidden from COM; COM clients read MaximumTimeVba instead.
        /// </summary>
        [ComVisible( false )]
        long MaximumTime
        {
            get;
            set;
        }

        double MaximumTimeVba
        {
            get;
            set;
        }

        /// <summary>
        /// Mean is stored directly and is not computed here from SumOfSampleValues and
        /// NumberOfSamples.
        /// </summary>
        double Mean
        {
            get;
            set;
        }

        double Minimum
        {
            get;
            set;
        }

        [ComVisible( false )]
        DataStatusType MinimumStatus
        {
            get;
            set;
        }

        int MinimumStatusVba
        {
            get;
            set;
        }

        /// <summary>
        /// Hidden from COM; COM clients read MinimumTimeVba instead.
        /// </summary>
        [ComVisible( false )]
        long MinimumTime
        {
            get;
            set;
        }

        double MinimumTimeVba
        {
            get;
            set;
        }

        /// <summary>
        /// A long hidden from COM, while NumberOfSamplesVba is an int and cannot hold counts above
        /// 2,147,483,647.
        /// </summary>
        [ComVisible( false )]
        long NumberOfSamples
        {
            get;
            set;
        }

        int NumberOfSamplesVba
        {
            get;
            set;
        }

        /// <summary>
        /// The three regression members match StatisticOption's Slope, SlopeIntercept and
        /// SlopeRSquared flags.
        /// </summary>
        double RegressionInterceptValue
        {
            get;
            set;
        }

        double RegressionRSquaredValue
        {
            get;
            set;
        }

        double RegressionSlopeValue
        {
            get;
            set;
        }

        double StandardDeviation
        {
            get;
            set;
        }

        double StartValue
        {
            get;
            set;
        }

        /// <summary>
        /// The three sums are kept apart from the derived statistics above.
        /// </summary>
        double SumOfAbsoluteSampleValues
        {
            get;
            set;
        }

        double SumOfSampleValues
        {
            get;
            set;
        }

        double SumOfSquaredSampleValues
        {
            get;
            set;
        }
    }
}
