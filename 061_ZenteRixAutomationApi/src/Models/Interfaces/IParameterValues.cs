/*
 * COM-visible block of parameter samples held as parallel arrays of values, statuses and times.
 * Each typed member hidden from COM has an int or double Vba member beside it for COM clients.
 * Nothing here ties the array lengths to each other or to the sample count.
 */
using System.Runtime.InteropServices;
using ZenteRix.Automation.Api.Enums;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "DB6E0420-FA21-42B7-83C1-8E88A9E277D1" )]
    public interface IParameterValues
    {
        double[] Data
        {
            get;
            set;
        }

        /// <summary>
        /// DataStatusType is a ushort flags enum hidden from COM; a status of 0 equals Missing,
        /// with no flags set.
        /// </summary>
        [ComVisible( false )]
        DataStatusType[] DataStatus
        {
            get;
            set;
        }

        int[] DataStatusVba
        {
            get;
            set;
        }

        /// <summary>
        /// SampleCount is a long, but SampleCountVba is an int and cannot go above 2,147,483,647.
        /// </summary>
        [ComVisible( false )]
        long SampleCount
        {
            get;
            set;
        }

        int SampleCountVba
        {
            get;
            set;
        }

        /// <summary>
        /// Hidden from COM; COM clients use the double array TimeVba.
        /// </summary>
        [ComVisible( false )]
        long[] Time
        {
            get;
            set;
        }

        double[] TimeVba
        {
            get;
            set;
        }
    }
}
