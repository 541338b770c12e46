using System;

namespace ZenteRixSessionApi
{
  /// <summary>
  /// Abstract conversion class.
  /// </summary>
  /// <param name="identifier">Conversion identifier.</param>
  /// <param name="units">Units of the conversion.</param>
  /// <param name="format">The format used when writing this conversion.</param>
  /// <exception cref="ArgumentNullException">If either <code>identifier</code>, <code>units</code> or <code>format</code> is <code>null</code>.</exception>
  /// <exception cref="ArgumentException">If either <code>identifier</code> is empty.</exception>
  public class Conversion
  {
    protected readonly string identifier;
    protected readonly string units;
    protected readonly string format;

    /// <summary>
    /// Abstract conversion class.
    /// </summary>
    /// <param name="identifier">Conversion identifier.</param>
    /// <param name="units">Units of the conversion.</param>
    /// <param name="format">The format used when writing this conversion.</param>
    /// <exception cref="ArgumentNullException">If either <code>identifier</code>, <code>units</code> or <code>format</code> is <code>null</code>.</exception>
    /// <exception cref="ArgumentException">If either <code>identifier</code> is empty.</exception>
    public Conversion(string identifier, string units, string format)
    {
      // An empty identifier is rejected too, because it is the key used for conversions in the
      // session dictionaries.
      if (String.IsNullOrEmpty(identifier)) throw new ArgumentNullException("identifier", "identifier cannot be null or empty");
      // Units and format may be empty strings but not null, since Equals and GetHashCode use them.
      if (units == null) throw new ArgumentNullException("units", "units cannot be null, but can be empty");
      if (format == null) throw new ArgumentNullException("format", "format cannot be null, but can be empty");
      this.identifier = identifier;
      this.units = units;
      this.format = format;
    }

    /// <summary>
    /// Identifier of this conversion.
    /// </summary>
    public string Identifier
    {
      get { return identifier; }
    }

    /// <summary>
    /// Units of this conversion.
    /// </summary>
    public string Units
    {
      get { return units; }
    }

    /// <summary>
    /// Format of this conversion.
    /// </summary>
    public string Format
    {
      get { return format; }
    }

    protected bool Equals(Conversion other)
    {
      return string.Equals(identifier, other.identifier) && string.Equals(units, other.units) && string.Equals(format, other.format);
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      // The runtime type must match exactly, so conversions of different subclasses are never
      // equal, even when they share identifier, units and format.
      if (obj.GetType() != GetType()) return false;
      return Equals((Conversion) obj);
    }

    public override int GetHashCode()
    {
      // The unchecked block lets the multiply by 397 wrap on overflow instead of throwing.
      unchecked
      {
        int hashCode = identifier.GetHashCode();
        hashCode = (hashCode*397) ^ units.GetHashCode();
        hashCode = (hashCode*397) ^ format.GetHashCode();
        return hashCode;
      }
    }

    public override string ToString()
    {
      return string.Format("Identifier: {0}, Units: {1}, Format: {2}", identifier,
        units, format);
    }
  }
}
