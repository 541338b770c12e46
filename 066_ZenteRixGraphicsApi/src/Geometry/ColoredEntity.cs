using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZenteRix.Api.Core;

namespace ZenteRix.Graphics.Api.Geometry
{
    /// <summary>
    /// Pairs any value with a colour; two instances are equal only when both the entity and the
    /// colour match.
    /// </summary>
    public struct ColoredEntity<T> : System.IEquatable<ColoredEntity<T>>
    {
        public ColoredEntity(T entity, AtlasColor color)
        {
            Entity = entity;
            Color = color;
        }

        public AtlasColor Color { get; }

        public T Entity { get; }

        public bool Equals(ColoredEntity<T> other)
        {
            // The default comparer handles a null reference-type entity, so two null entities with
            // the same colour compare equal.
            return EqualityComparer<T>.Default.Equals(Entity, other.Entity) && Color == other.Color;
        }

        #region Public Methods and Operators

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override bool Equals(object other)
        {
            if (!(other is ColoredEntity<T>))
            {
                return false;
            }

            return Equals((ColoredEntity<T>)other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (Color.GetHashCode() * 397) ^ EqualityComparer<T>.Default.GetHashCode(Entity);
            }
        }

        /// <summary>
        /// Equality operator.
        /// </summary>
        /// <param name="left">Left colored entity.</param>
        /// <param name="right">Right colored entity.</param>
        /// <returns>Returns true if colored entities are equal.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator ==(ColoredEntity<T> left, ColoredEntity<T> right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Not-equality operator.
        /// </summary>
        /// <param name="left">Left colored entity.</param>
        /// <param name="right">Right colored entity.</param>
        /// <returns>Returns true if colored entities are not equal.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator !=(ColoredEntity<T> left, ColoredEntity<T> right)
        {
            return !left.Equals(right);
        }

        #endregion
    }
}
