namespace RENVINIX.LicenceRoutines.Licence
{
    /// <summary>
    /// A team that belongs to a consortium.
    /// </summary>
    internal class Member
    {
        public Member(string name, uint id)
        {
            this.Name = name;
            this.Id = id;
        }

        public string Name { get; private set; }

        public uint Id { get; private set; }
    }
}
