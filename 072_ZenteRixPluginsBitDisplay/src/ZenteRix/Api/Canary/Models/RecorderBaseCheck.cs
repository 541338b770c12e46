/*
 * Declares an empty model class with no members or behaviour.
 */
namespace ZenteRix.Api.Canary.Models
{
    class RecorderBaseCheck
    {
    }
}
