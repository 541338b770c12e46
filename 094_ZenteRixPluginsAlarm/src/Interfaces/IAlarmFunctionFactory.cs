/*
 * Contract that builds a data function definition from one alarm info.
 */
using ZenteRix.Api.Data.Functions;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmFunctionFactory
{
    IFunctionDefinition CreateFunctionDefinition(AlarmInfo alarmInfo);
}
