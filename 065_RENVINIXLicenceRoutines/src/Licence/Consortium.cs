/*
 * Keeps a named, numbered group whose members are stored in insertion order. The last one added is
 * the current member.
 */
using System.Collections.Generic;
using System.Linq;

namespace RENVINIX.LicenceRoutines.Licence
{
    internal class Consortium
    {
        private readonly List<Member> members = new List<Member>();

        public Consortium(string name, uint id)
        {
            this.Name = name;
            this.Id = id;
        }

        public string Name { get; private set; }

        public uint Id { get; private set; }

        public void AddMember(string name, uint id)
        {
            members.Add(new Member(name, id));
        }

        public Member GetCurrentMember()
        {
            // Enumerable.Last throws InvalidOperationException when no member has been added.
            return members.Last();
        }

        public List<Member> GetMembers()
        {
            // Returns a new list, stably sorted by Name. The stored list keeps insertion order.
            var temp = from members in this.members
                       orderby members.Name
                       select members;

            return temp.ToList();

        }
    }
}
