using System;
using System.Runtime.CompilerServices;

namespace ZenteRix.Graphics.Api.Geometry;

/// <summary>
/// A struct that stores labeled width and heigh of the object.
/// </summary>
public struct GraphicsSize : IEquatable<GraphicsSize>
{
    /// <summary>
    /// An empty <see cref="GraphicsSize"/> structure with width and height of 0.
    /// </summary>
    public static readonly GraphicsSize Zero = new();

    /// <summary>
    /// Creates a <see cref="GraphicsSize"/> object with the specified width and height.
    /// </summary>
    /// <param name="width">Width of the size.</param>
    /// <param name="height">Height of the size.</param>
    public GraphicsSize(int width, int height)
    {
        // Negative values are accepted and stored as they are; GraphicsRectangle uses them as
        // signed offsets from Left and Top.
        Width = width;
        Height = height;
    }

    /// <summary>
    /// The width.
    /// </summary>
    public int Width { get; }

    /// <summary>
    /// The height.
    /// </summary>
    public int Height { get; }

    /// <summary>
    /// Compares <see cref="GraphicsSize"/> object with the specified <see cref="GraphicsSize"/> object.
    /// </summary>
    /// <param name="other">The <see cref="GraphicsSize"/> object to compare to this <see cref="GraphicsSize"/> object.</param>
    /// <returns>True if this <see cref="GraphicsSize"/> is equal to <paramref name="other"/> otherwise false.</returns>
    public bool Equals(GraphicsSize other) => Width == other.Width && Height == other.Height;

    /// <summary>
    /// Compares <see cref="GraphicsSize"/> object with the specified <see cref="object"/> object.
    /// </summary>
    /// <param name="other">The <see cref="object"/> object to compare to this <see cref="GraphicsSize"/> object.</param>
    /// <returns>True if this <see cref="GraphicsSize"/> is equal to <paramref name="other"/> otherwise false.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public override bool Equals(object other) => other is GraphicsSize size && Equals(size);

    /// <summary>
    /// Returns a hash code for this <see cref="GraphicsSize"/> object.
    /// </summary>
    /// <returns>An integer that represents a hash code for this <see cref="GraphicsSize"/> object.</returns>
    public override int GetHashCode() => (Width * 397) ^ Height;

    /// <summary>
    /// Compares <see cref="GraphicsSize"/> object with the specified <see cref="GraphicsSize"/> object.
    /// </summary>
    /// <param name="left">The left side <see cref="GraphicsSize"/> object of the equality operator.</param>
    /// <param name="right">The right side <see cref="GraphicsSize"/> object of the equality operator.</param>
    /// <returns>True if <paramref name="left"/> is equal to <paramref name="right"/> otherwise false.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator ==(GraphicsSize left, GraphicsSize right) => left.Equals(right);

    /// <summary>
    /// Compares two <see cref="GraphicsSize"/> objects.
    /// </summary>
    /// <param name="left">The left side <see cref="GraphicsSize"/> object of the inequality operator.</param>
    /// <param name="right">The right side <see cref="GraphicsSize"/> object of the inequality operator.</param>
    /// <returns>True if <paramref name="left"/> is not equal to <paramref name="right"/> otherwise false.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator !=(GraphicsSize left, GraphicsSize right) => !left.Equals(right);
}
