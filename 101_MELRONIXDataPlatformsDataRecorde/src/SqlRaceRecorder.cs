/*
 * Wraps one SQL Race recorder module and the other modules in a single module. Initialise, start
 * and stop calls reach the SQL Race module first and then the others in list order. The SQL Race
 * module's session events are re-raised with this recorder as the sender.
 */
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.Core;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using SELNEVO.Core;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace;

internal class SqlRaceRecorder : Module, ISqlRaceRecorder
{
  public SqlRaceRecorder(IReadOnlyList<IModule> modules, ILogger logger) : base(logger, "SqlRaceRecorder")
  {
    // Every ISqlRaceRecorderModule is excluded from the others list. First throws if there is
    // none, and any extra ones beyond the first are ignored.
    this.modules = modules.Where(x => x is not ISqlRaceRecorderModule).ToList();
    sqlRaceRecorderModule = (ISqlRaceRecorderModule)modules.First(x => x is ISqlRaceRecorderModule);
    sqlRaceRecorderModule.SessionStarted += SqlRaceRecorderModule_SessionStarted;
    sqlRaceRecorderModule.SessionStopped += SqlRaceRecorderModule_SessionStopped;
  }

  public event EventHandler SessionStarted;
  public event EventHandler SessionEnded;

  public SessionKey CurrentSessionKey => sqlRaceRecorderModule.CurrentSessionKey;

  protected override void Initialising()
  {
    sqlRaceRecorderModule.Initialise();
    foreach (IModule module in modules)
    {
      module.Initialise();
    }
  }

  protected override async Task InitialisingAsync(CancellationToken cancellationToken)
  {
    // Skipped once initialised or started. Cancellation is checked only between the other modules,
    // never before the SQL Race module.
    if (IsInitialised || IsStarted)
    {
      return;
    }
    await sqlRaceRecorderModule.InitialiseAsync(cancellationToken);
    foreach (IModule module in modules)
    {
      if (cancellationToken.IsCancellationRequested)
      {
        return;
      }
      await module.InitialiseAsync(cancellationToken);
    }
  }

  protected override void Starting()
  {
    // Runs only after initialisation and only if the recorder is not already started.
    if (!IsInitialised || IsStarted)
    {
      return;
    }
    sqlRaceRecorderModule.Start();
    foreach (IModule module in modules)
    {
      module.Start();
    }
  }

  protected override void Stopping()
  {
    // Stops only when the recorder is both started and initialised.
    if (!IsStarted || !IsInitialised)
    {
      return;
    }
    sqlRaceRecorderModule.Stop();
    foreach (IModule module in modules)
    {
      module.Stop();
    }
  }

  private void SqlRaceRecorderModule_SessionStopped(object sender, EventArgs e)
  {
    // The event args from the module are passed through unchanged.
    SessionEnded?.Invoke(this, e);
  }

  private void SqlRaceRecorderModule_SessionStarted(object sender, EventArgs e)
  {
    SessionStarted?.Invoke(this, e);
  }

  private readonly IReadOnlyList<IModule> modules;
  private readonly ISqlRaceRecorderModule sqlRaceRecorderModule;
}
