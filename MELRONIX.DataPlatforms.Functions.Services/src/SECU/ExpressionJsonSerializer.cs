using System.Text.Json;

namespace MELRONIX.DataPlatforms.Functions.Services.SECU
{
    /// <summary>
    /// JSON form of an expression tree; property names are matched without regard to case.
    /// </summary>
    public class ExpressionJsonSerializer : IExpressionJsonSerializer
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        public SerializedExpression Deserialize(string json)
        {
            return JsonSerializer.Deserialize<SerializedExpression>(json, Options);
        }

        public string Serialize(SerializedExpression expression)
        {
            return JsonSerializer.Serialize(expression, Options);
        }
    }
}
