// Stand-in for the profiler vendor's JetBrains.Util.Console.OutputUtil (console output helpers).
namespace JetBrains.Util.Console
{
  public static class OutputUtil
  {
    /// <summary>
    /// Writes the warning as one line on the standard error stream.
    /// </summary>
    public static void WriteLineWarning(string message)
    {
      System.Console.Error.WriteLine("Warning: " + message);
    }
  }
}
