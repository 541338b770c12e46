namespace MELRONIX.DataPlatforms.Functions.Services.SECU
{
    /// <summary>
    /// Reads and writes the JSON form of a virtual parameter's expression tree.
    /// </summary>
    public interface IExpressionJsonSerializer
    {
        SerializedExpression Deserialize(string json);

        string Serialize(SerializedExpression expression);
    }
}
