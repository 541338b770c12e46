/*
 * Prints a deprecation warning, then passes the arguments to ProfilerProgram.Main and returns its
 * exit code unchanged.
 */
using JetBrains.Util.Console;

namespace JetBrains.dotTrace.ConsoleProfiler.Obsolete
{
  public static class Program
  {
    [System.STAThread]
    public static int Main(string[] args)
    {
      OutputUtil.WriteLineWarning("ConsoleProfiler is deprecated and will soon be removed: Use the dottrace command instead.");
      return ProfilerProgram.Main(args);
    }
  }
}
