/*
 * Holds a string name and value pair; ToString prints both.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
	internal class ItemNameAndValue
	{
		
		public string Name { get; set; }
		public string Value { get; set; }

		public override string ToString()
		{
			return string.Format("Name: {0}, Value: {1}", Name, Value);
		}
	}
}
