namespace SELNEVO.Utilities.Interfaces
{
    /// <summary>
    /// A party (team or user) that a parameter of an unlock list is unlocked to.
    /// </summary>
    public interface IMember
    {
        string Name { get; }

        uint Id { get; }
    }
}
