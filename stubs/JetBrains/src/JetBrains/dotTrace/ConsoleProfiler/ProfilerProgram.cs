// Stand-in for the profiler vendor's JetBrains.dotTrace.ConsoleProfiler.ProfilerProgram (the console profiler itself).
using System;

namespace JetBrains.dotTrace.ConsoleProfiler
{
  public static class ProfilerProgram
  {
    /// <summary>
    /// The vendor's profiler is not part of this build: says so and returns a failure code.
    /// </summary>
    public static int Main(string[] args)
    {
      Console.Error.WriteLine("The profiler is not available in this build.");
      return 1;
    }
  }
}
