/*
 * Filters lists of decoded data buffers before passing them to the data buffer handler. It can
 * also append the raw bytes to a per-session binary dump file.
 */
using System.Collections.Concurrent;
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.Contracts.Base;
using MELRONIX.DataPlatforms.Contracts.Base.EngineeringConversion;
using MELRONIX.DataPlatforms.Contracts.EngineeringConversion;
using MELRONIX.DataPlatforms.Contracts.EngineeringConversion.Enumerations;
using MELRONIX.DataPlatforms.Contracts.MessageValidator;
using MELRONIX.DataPlatforms.Contracts.QuadDecoder.Entities;
using MELRONIX.DataPlatforms.Core;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Handlers;

internal class ProcessingDataBufferHandler : IBufferConsumer<IReadOnlyList<DataBuffer>>
{
    private readonly IDataBufferHandler dataBufferHandler;
    private readonly bool createBinDump;

    public ProcessingDataBufferHandler(IDataBufferHandler dataBufferHandler, bool createBinDump)
    {
        this.dataBufferHandler = dataBufferHandler;
        this.createBinDump = createBinDump;
    }

    public Task Consume(IReadOnlyList<DataBuffer> item)
    {
        // Only the first element's type decides the whole list. CAN and GPS data always pass.
        // Event data passes only when its buffer is non-null, and every other type is dropped.
        var data = item[0];
        if (data.RecordDataType != RecordDataType.CanData && data.RecordDataType != RecordDataType.GpsData && (data.Buffer == null || data.RecordDataType != RecordDataType.EvtData))
        {
            return Task.CompletedTask;
        }

        // Every item opens its own file in append mode, named from its session key and relative to
        // the working directory. A file is opened even for items with a null buffer, but nothing
        // is written to it.
        if (createBinDump)
        {
            foreach (var itemData in item)
            {
                using FileStream fs = new FileStream("QuadContent_C_" + itemData.SessionKey + ".bin", FileMode.Append, FileAccess.Write);
                if (itemData.Buffer != null)
                {
                    fs.Write(itemData.Buffer, 0, itemData.Buffer.Length);
                }
            }
        }

        dataBufferHandler.Handle(item);
        return Task.CompletedTask;
    }
}
