/*
 * Produces one output sample collection from the samples of several source parameters, each paired
 * with a string key in a list that keeps order and allows repeated keys. It uses the converter,
 * offset, bit masker, request type and requested sample count passed in.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    internal interface IOutputSamplesProvider
    {
        ISampleCollection GetOutputSamples(List<KeyValuePair<string, ISampleCollection>> samplesOfMultipleSourceParameters, ConversionBase converter, bool isLimitedByTimeRange, RequestType requestType, int requestedNumberOfSamples, double parameterOffset, BitMasker bitMasker);
    }
}
