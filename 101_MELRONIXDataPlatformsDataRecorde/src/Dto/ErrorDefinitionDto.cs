/*
 * Groups an SQL Race error definition with the channel and parameter for its current form and for
 * its logged form, so the five objects travel together; all are readonly fields set in the
 * constructor.
 */
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;

internal class ErrorDefinitionDto
{
    public readonly ErrorDefinition ErrorDefinition;

    public readonly Channel CurrentChannel;

    public readonly Channel LoggedChannel;

    public readonly ParameterBase CurrentParameter;

    public readonly ParameterBase LoggedParameter;

    public ErrorDefinitionDto(
        ErrorDefinition errorDefinition,
        Channel currentChannel,
        Channel loggedChannel,
        ParameterBase currentParameter,
        ParameterBase loggedParameter)
    {
        this.ErrorDefinition = errorDefinition;
        this.CurrentChannel = currentChannel;
        this.LoggedChannel = loggedChannel;
        this.CurrentParameter = currentParameter;
        this.LoggedParameter = loggedParameter;
    }
}
