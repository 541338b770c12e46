/*
 * Compares tracers through a pair of delegates. The only instance offered, Category, treats
 * tracers with equal Category as equal, so hash-based collections can be keyed by category.
 * Because the constructor is private, a new comparison must be added as another static field.
 */
namespace ZenteRix.Diagnostics.Tracer
{
    using System;
    using System.Collections.Generic;

    public sealed class TracerEqualityComparer : IEqualityComparer<ITracer>
    {
        private readonly Func<ITracer, ITracer, bool> equalsFunc;
        private readonly Func<ITracer, int> hashCodeFunc;

        private TracerEqualityComparer(Func<ITracer, ITracer, bool> equalsFunc, Func<ITracer, int> hashCodeFunc)
        {
            this.equalsFunc = equalsFunc;
            this.hashCodeFunc = hashCodeFunc;
        }

        /// <summary>
        /// The same reference, including two nulls, counts as equal, and exactly one null counts as
        /// unequal, so the delegate never receives null.
        /// </summary>
        public bool Equals(ITracer x, ITracer y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            return this.equalsFunc(x, y);
        }

        /// <summary>
        /// Null throws here, whereas Equals accepts null.
        /// </summary>
        public int GetHashCode(ITracer x)
        {
            if (x == null)
            {
                throw new ArgumentNullException(nameof(x));
            }

            return this.hashCodeFunc(x);
        }

        public static readonly TracerEqualityComparer Category = new TracerEqualityComparer((x, y) => x.Category == y.Category, x => x.Category.GetHashCode());
    }
}
