using System.Threading.Tasks;
using MELRONIX.DataPlatforms.Abstractions;

namespace MELRONIX.DataPlatforms.Core.Pipelining.SyncPipelining
{
    /// <summary>
    /// Node that decouples the steps around it: Process only writes into the buffer, and the buffer's
    /// worker hands each item on to the next node.
    /// </summary>
    public class SyncBufferNode<T> : SyncNode<T, T>, IBufferConsumer<T>
    {
        private readonly IBuffer<T> buffer;

        public SyncBufferNode(IBuffer<T> buffer, string name) : base(null)
        {
            this.buffer = buffer;
            Name = name;
            buffer.SetConsumer(this);
        }

        public string Name { get; }

        public override void Process(T input)
        {
            buffer.Write(input);
        }

        public Task Consume(T item)
        {
            Next?.Invoke(item);
            return Task.CompletedTask;
        }
    }
}
