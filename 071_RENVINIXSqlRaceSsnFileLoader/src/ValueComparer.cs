namespace RENVINIX.SqlRace.SsnFileLoader
{
    /// <summary>
    /// Compares <see cref="IComparable{T}"/> instances based on the provided comparison instance.
    /// </summary>
    /// <typeparam name="TItem">the type of item to compare</typeparam>
    /// <typeparam name="TValue">the type of the value being compared on</typeparam>
    internal class ValueComparer<TItem, TValue> : IComparer<TItem>
        where TValue : IComparable<TValue>
    {
        private readonly Func<TItem, TValue> valueSelector;
        private readonly TValue comparison;

        public ValueComparer(Func<TItem, TValue> valueSelector, TValue comparison)
        {
            this.valueSelector = valueSelector;
            this.comparison = comparison;
        }

        /// <summary>
        /// y is ignored. The sign shows whether x's selected value is below, equal to or above the
        /// fixed comparison value.
        /// </summary>
        public int Compare(TItem x, TItem y)
        {
            return this.valueSelector(x).CompareTo(this.comparison);
        }

        public TValue GetValue(TItem item)
        {
            return this.valueSelector(item);
        }
    }
}
