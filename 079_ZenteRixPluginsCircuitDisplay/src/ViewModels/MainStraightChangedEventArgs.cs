/*
 * Carries the new start and end of the main straight to event handlers.
 */
using System;

namespace ZenteRix.Plugins.CircuitDisplay.ViewModels
{
  internal class MainStraightChangedEventArgs : EventArgs
  {
    public MainStraightChangedEventArgs(double start, double end)
    {
      Start = start;
      End = end;
    }

    public double End { get; }

    public double Start { get; }
  }
}
