namespace PRIDETIX.SqlRace.Functions.Interfaces.Enums;

/// <summary>
/// The kind of a function output target. It travels as its Int32 value in messages and as its
/// name in the data contract; a target made by FunctionDefinitionOutputTarget.Create holds the
/// default until the caller sets it. No caller names any other kind.
/// </summary>
public enum OutputType
{
    /// <summary>
    /// No kind set yet.
    /// </summary>
    None = 0
}
