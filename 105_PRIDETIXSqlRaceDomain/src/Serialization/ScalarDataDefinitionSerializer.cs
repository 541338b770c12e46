namespace PRIDETIX.SqlRace.Domain.Serialization;

/// Base serializer for scalar data definitions, turning them into a byte[] and back.
/// Versioned implementations derive from it and override Deserialize and Serialize.
internal class ScalarDataDefinitionSerializer : ISerializer<ScalarDataDefinition>
{
   /// <summary>
   /// Returns null here; only derived versions produce a definition.
   /// </summary>
   public virtual ScalarDataDefinition Deserialize(byte[] data)
   {
      return null;
   }

   public virtual byte[] Serialize(ScalarDataDefinition item)
   {
      return new byte[]{  };
   }
}
