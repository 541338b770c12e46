/*
 * Three display states for an error, each shown with its own image.
 */
using ZenteRix.Api.Data.Errors;

namespace ZenteRix.Plugins.ErrorDisplay.Models
{
    public enum DisplayErrorStatus
    {
        Forthcoming,
        Logged,
        Current
    }
}
