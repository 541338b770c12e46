/*
 * Three timer actions valued 0 to 2; AllowExecution is the zero default.
 */
namespace PRIDETIX.SqlRace.Enumerators;

public enum FunctionTimerExecution
{
    AllowExecution,
    SuspendExecution,
    Remove
}
