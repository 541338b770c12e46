/*
 * Disposable recorder contract that adds settable data source, session details and their source,
 * session identifier source and regex, recorder mode and configuration string, plus a read-only
 * list of stream API configurations. The alias pins RecorderMode to this plugin's Configuration
 * enum.
 */
using System;
using System.Collections.Generic;
using ZenteRix.Api.Recorders;
using ZenteRix.Plugins.Recorders.Common.SessionDetails;
using ZenteRix.Plugins.StreamApiRecorder.Configuration;
using RecorderMode = ZenteRix.Plugins.StreamApiRecorder.Configuration.RecorderMode;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options.Abstractions;

namespace ZenteRix.Plugins.StreamApiRecorder.Recorder
{
    internal interface IStreamApiRecorder : IRecorder, IDisposable
    {
        string StreamApiDataSource { get; set; }

        IList<SessionDetail> SessionDetails { get; set; }

        SessionDetailsSource SessionDetailsSource { get; set; }

        SessionIdentifierSource SessionIdentifierSource { get; set; }

        string StreamApiConfiguration { get; set; }

        IList<IStreamApiConfiguration> StreamApiConfigurations { get; }

        string SessionIdentifierRegex { get; set; }

        RecorderMode RecorderMode { get; set; }
    }
}
