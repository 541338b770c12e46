namespace ZenteRix.Platform.Interfaces
{
    /// <summary>
    /// Opens files, folders and programs with the operating system.
    /// </summary>
    public interface ISystemProcessService
    {
        /// <summary>
        /// Opens the file or folder (or runs the program) the way the operating system opens it.
        /// </summary>
        void Start(string fileName);
    }
}
