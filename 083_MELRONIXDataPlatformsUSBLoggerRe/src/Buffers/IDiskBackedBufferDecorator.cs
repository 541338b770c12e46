using MELRONIX.DataPlatforms.Abstractions;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Buffers;

/// <summary>
/// A runnable buffer that spills to disk once it is full instead of refusing writes.
/// </summary>
internal interface IDiskBackedBufferDecorator<TItem> : IRunnableBuffer<TItem>, IDisposable
{
}
