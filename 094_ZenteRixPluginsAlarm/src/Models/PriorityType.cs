/*
 * Ranks priorities High, Medium and Low, so High has the lowest value, 0.
 */
namespace ZenteRix.Plugins.Alarm.Models;

internal enum PriorityType
{
    High, Medium, Low 
}
