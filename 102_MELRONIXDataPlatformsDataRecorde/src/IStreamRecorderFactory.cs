/*
 * Builds a stream recorder from a reader module and a recorder module supplied together.
 */
#region Imports

using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;

#endregion

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader;

public interface IStreamRecorderFactory
{
    #region Methods

    IStreamRecorder Create(IReaderModule readerModule, IRecorder recorderModule);

    #endregion
}
