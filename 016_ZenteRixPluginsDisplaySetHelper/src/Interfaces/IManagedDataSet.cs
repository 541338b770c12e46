/*
 * Identified data set whose AddRef returns an IDisposable handle and which raises Released.
 */
using System;

namespace ZenteRix.Plugins.DisplaySetHelper.Interfaces
{
  public interface IManagedDataSet : IDataSet, ICloneable
  {
    event EventHandler Released;

    Guid Identifier { get; }

    IDisposable AddRef();
  }
}
