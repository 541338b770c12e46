/*
 * Hands out ParameterValues objects backed by arrays rented from three pools: doubles for data,
 * longs for timestamps and DataStatusType values for status. Each Rent overload builds a new
 * ParameterValues, gives it this class's Release as its callback, and fills it with pooled arrays
 * of maxLength, or with a caller-supplied timestamp array. Release sends the arrays back to their
 * pools according to the object's result mode, then resets it.
 */
using SELNEVO.Core;
using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Publish
{
    internal sealed class ParameterValueObjectPool : IParameterValueObjectPool
    {
        private readonly IGenericObjectPool<DataStatusType> dataStatusObjectPool;
        private readonly IObjectPoolMemoryManager objectPoolMemoryManager;
        private readonly IGenericObjectPool<double> doubleObjectPool;
        private readonly IGenericObjectPool<long> longObjectPool;

        public ParameterValueObjectPool(IObjectPoolMemoryManager objectPoolMemoryManager, ILohCompactRequester lohCompactRequester)
        {
            doubleObjectPool = new GenericObjectPool<double>(objectPoolMemoryManager, lohCompactRequester, false);
            longObjectPool = new GenericObjectPool<long>(objectPoolMemoryManager, lohCompactRequester, false);
            dataStatusObjectPool = new GenericObjectPool<DataStatusType>(objectPoolMemoryManager, lohCompactRequester, false);
            this.objectPoolMemoryManager = objectPoolMemoryManager;
        }

        public void Release(ParameterValues parameterValues)
        {
            // Timestamps go back to the long pool only while its LohCount is no greater than the
            // double pool's. This check also applies to arrays that callers passed into the
            // timestamp-taking overloads.
            if (longObjectPool.LohCount() <= doubleObjectPool.LohCount())
            {
                longObjectPool.Release(parameterValues.Timestamp);
            }
            dataStatusObjectPool.Release(parameterValues.DataStatus);
            // MinMax values hold two double arrays, max and min, and Discrete values hold one.
            // With any other mode no double array is returned here.
            if (parameterValues.DataResultMode == DataResultMode.MinMax)
            {
                doubleObjectPool.Release(parameterValues.DataMax);
                doubleObjectPool.Release(parameterValues.DataMin);
            }
            else if (parameterValues.DataResultMode == DataResultMode.Discrete)
            {
                doubleObjectPool.Release(parameterValues.Data);
            }
            // Reset runs last, after every array has been read off the object and released.
            parameterValues.Reset();
        }

        public ParameterValues Rent(int maxLength)
        {
            // Release is handed to the new object as its callback, so releasing these values
            // returns here.
            ParameterValues parameterValues = new ParameterValues(Release);
            parameterValues.AssignData(maxLength, doubleObjectPool.Rent(maxLength), longObjectPool.Rent(maxLength), dataStatusObjectPool.Rent(maxLength));
            return parameterValues;
        }

        /// <summary>
        /// Timestamps come from the caller instead of the long pool; only the data and status
        /// arrays are rented.
        /// </summary>
        public ParameterValues Rent(long[] timeStamps, int maxLength)
        {
            if (timeStamps == null) throw new ArgumentNullException("timeStamps");
            ParameterValues parameterValues = new ParameterValues(Release);
            parameterValues.AssignData(maxLength, doubleObjectPool.Rent(maxLength), timeStamps, dataStatusObjectPool.Rent(maxLength));
            return parameterValues;
        }

        /// <summary>
        /// Rents two separate double arrays of maxLength, one for each series, and a status array;
        /// timestamps come from the caller.
        /// </summary>
        public ParameterValues RentMinMax(long[] timeStamps, int maxLength)
        {
            ParameterValues parameterValues = new ParameterValues(Release);
            parameterValues.AssignDataMinMax(maxLength, doubleObjectPool.Rent(maxLength), doubleObjectPool.Rent(maxLength), timeStamps, dataStatusObjectPool.Rent(maxLength));
            return parameterValues;
        }

        public ParameterValues RentMinMax(int maxLength)
        {
            ParameterValues parameterValues = new ParameterValues(Release);
            parameterValues.AssignDataMinMax(maxLength, doubleObjectPool.Rent(maxLength), doubleObjectPool.Rent(maxLength), longObjectPool.Rent(maxLength), dataStatusObjectPool.Rent(maxLength));
            return parameterValues;
        }
    }
}
