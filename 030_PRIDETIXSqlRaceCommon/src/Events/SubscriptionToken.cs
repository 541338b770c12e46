/*
 * Identifies a subscription by a Guid. Equality and the hash code both come from that Guid, so two
 * tokens built from the same Guid are equal and hash alike.
 */
using System;
 
namespace PRIDETIX.SqlRace.Common.Events
{
    public class SubscriptionToken : IEquatable<SubscriptionToken>
    {
        private readonly Guid token;

        internal SubscriptionToken(Guid token)
        {
            this.token = token;
        }
 
        internal Guid Value
        {
            get
            {
                return token;
            }
        }
 
        public bool Equals(SubscriptionToken other)
        {
            return (other != null) && Equals(token, other.token);
        }
 
        public override bool Equals(object obj)
        {
            // Reference equality is checked first. A null or any non-token object gives false
            // through the typed Equals.
            return ReferenceEquals(this, obj) || (Equals(obj as SubscriptionToken));
        }

 
        public override int GetHashCode()
        {
            return token.GetHashCode();
        }
 
        public override string ToString()
        {
            return "SubscriptionToken: " + token;
        }
    }
}
