/*
 * Holds the fixed Guids that the signal classes return from SignalId, so receivers can tell signal
 * kinds apart by comparing Guids rather than types.
 */
using System;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Signals
{
    internal static class SignalIds
    {
        /// <summary>
        /// Each Guid must stay unique within this set; two signal kinds sharing one would be
        /// indistinguishable to anything that matches on SignalId.
        /// </summary>
        public static readonly Guid RequestScatterplotDataRefreshId = new Guid("{E684601C-9FCE-4A62-A7CE-3AEE4F060106}");

        /// <summary>
        /// Static readonly fields are initialised once per process, so every signal of a given kind
        /// returns an equal Guid.
        /// </summary>
        public static readonly Guid DataPointModeChangedId = new Guid("{B99ADDEB-31AA-4E19-B553-6853CAD99F86}");
        public static readonly Guid FixedFrequencyHertzChangedId = new Guid("{F1993C30-0299-4ABE-BC32-E1EBB0DB6B21}");
        public static readonly Guid FixedSampleCountChangedId = new Guid("{AEC7556C-2A1C-41A2-9DED-0B87DD6B9043}");
        public static readonly Guid CompositeSessionContainerChangedId = new Guid("{C36FD6A0-7B64-4949-B696-DE77FE0F27F7}");
        public static readonly Guid LinkedParameterDataRefreshCompletedId = new Guid("{7F99338D-F709-4D81-8B9E-D188BA84282E}");
        public static readonly Guid IsLiveChangedId = new Guid("{A265F83A-66D0-4D25-B2F9-8C426BF419BD}");
        public static readonly Guid InvalidateGraphicsId = new Guid("{F1A1AB52-C7BB-4175-926B-A8EBFAF93E23}");
        public static readonly Guid MaximumUpdateIntervalChangedId = new Guid("{29B6F3A7-11C2-43BA-96C3-9B03D7ECEBAC}");
        public static readonly Guid CurrentSampleSetBestFitLineCalculatedId = new Guid("{C4CB8C87-2173-468A-8599-D5AA3BA3002C}");
        public static readonly Guid IsShutdownChangedId = new Guid("{E85122FC-7816-44DC-88F7-9D1E1F953AA2}");
    }
}
