namespace MELRONIX.DataPlatforms.MessageValidator.Component.Abstraction
{
    /// <summary>
    /// Names the buffer whose metric updater is made.
    /// </summary>
    public class BufferMetricUpdaterCreationOption
    {
        public BufferMetricUpdaterCreationOption(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
