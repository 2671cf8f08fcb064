/*
 * Holds one exported parameter record, serialized to JSON by the command.
 */
namespace PropertiesTool.ParametersParser.Models
{
	public class BuiltInInfo
	{
		public string Name { get; set; }
		public bool IsBuiltIn { get; set; }
		public string BuiltInName { get; set; }

		public string RevitVersion { get; set; }
	}
}
