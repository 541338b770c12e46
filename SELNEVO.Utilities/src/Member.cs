using SELNEVO.Utilities.Interfaces;

namespace SELNEVO.Utilities
{
    /// <summary>
    /// A named party with its numeric id.
    /// </summary>
    public class Member : IMember
    {
        public Member(string name, uint id)
        {
            Name = name;
            Id = id;
        }

        public string Name { get; }

        public uint Id { get; }
    }
}
