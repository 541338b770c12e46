using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks the program to drop the recorder with the instance identity from the workbook.
    /// </summary>
    public sealed class RemoveRecorderFromWorkbook : SignalBase<Guid>
    {
        public RemoveRecorderFromWorkbook(Guid data)
            : base(data)
        {
        }
    }
}
