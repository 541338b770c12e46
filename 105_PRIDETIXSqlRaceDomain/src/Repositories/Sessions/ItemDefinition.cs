/*
 * Holds an item name and type and turns them into a SessionDataItemDefinition; ToString prints
 * both.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
	internal class ItemDefinition
	{
		public string Name { get; set; }
		public SessionItemType Type { get; set; }

		public SessionDataItemDefinition BuildSessionDataItemDefinition()
		{
			return new SessionDataItemDefinition(Name, Type);
		}

		public override string ToString()
		{
			return string.Format("Name: {0}, Type: {1}", Name, Type);
		}
	}
}
