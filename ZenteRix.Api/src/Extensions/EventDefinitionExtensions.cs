using ZenteRix.Api.Data.Events.Interfaces;

namespace ZenteRix.Api.Extensions
{
    public static class EventDefinitionExtensions
    {
        /// <summary>
        /// The id under which the event filters keep the definition: that of its description.
        /// </summary>
        public static string ConvertDefinitionToId(this IEventDefinition eventDefinition)
        {
            return eventDefinition.Description.ConvertDefinitionToId();
        }

        /// <summary>
        /// The id of an event definition's description ("Id text"): its first word, or the whole description when it
        /// has one word.
        /// </summary>
        public static string ConvertDefinitionToId(this string definitionDescription)
        {
            var description = definitionDescription.Trim();
            var endOfId = description.IndexOf(' ');
            return endOfId < 0 ? description : description.Substring(0, endOfId);
        }
    }
}
