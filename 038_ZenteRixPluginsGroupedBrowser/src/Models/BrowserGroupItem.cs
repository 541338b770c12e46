/*
 * Base browser item with an identifier, name and description that subclasses fill through
 * protected setters. Equality compares those three strings, and the hash mixes the same three
 * fields so equal items hash alike.
 */
using System;

using ZenteRix.Plugins.GroupedBrowser.Interfaces;

namespace ZenteRix.Plugins.GroupedBrowser.Models
{
    public class BrowserGroupItem : IBrowserGroupItem, IEquatable<IBrowserGroupItem>
    {
        #region Constructors

        protected BrowserGroupItem() { }

        public BrowserGroupItem(string identifier,
                                string name,
                                string description)
        {
            Description = description;
            Name = name;
            Identifier = identifier;
        }

        #endregion

        #region IBrowserGroupItem Members

        public string Description { get; protected set; }

        public string Identifier { get; protected set; }

        public string Name { get; protected set; }

        #endregion

        #region Overrides of Object

        /// <summary>
        /// Objects of different runtime types are never equal here, even with matching strings;
        /// only same-type objects reach the typed comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((IBrowserGroupItem)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = (Description != null ? Description.GetHashCode() : 0);
                // Multiplying by 397 before each XOR keeps the fields from cancelling; unchecked
                // lets the product wrap on overflow, and a null field contributes 0.
                hashCode = (hashCode * 397) ^ (Identifier != null ? Identifier.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                return hashCode;
            }
        }

        #endregion

        #region IEquatable<IBrowserGroupItem> Members

        /// <summary>
        /// Compares the three strings ordinally, two nulls counting as equal; this path does not
        /// check the runtime type of other.
        /// </summary>
        public virtual bool Equals(IBrowserGroupItem other)
        {
            return string.Equals(Description, other.Description) &&
                   string.Equals(Identifier, other.Identifier) &&
                   string.Equals(Name, other.Name);
        }

        #endregion
    }
}
