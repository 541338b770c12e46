namespace ZenteRix.Api.Model
{
    public static class WorkbookStateExtensions
    {
        /// <summary>
        /// True only when every bit of flag is set in state. Passing None always gives true.
        /// </summary>
        public static bool HasBitFlag(this WorkbookState state, WorkbookState flag) => (state & flag) == flag;
    }
}
