/*
 * Holds the XML element names the Tesla exporters use, such as the entry and id names for target
 * group members and the section names that set the order of exported top-level nodes.
 */
namespace GartaRa.Tools.SLED.Tesla
{
	public class TeslaLabel
	{
		/// <summary>
		/// The private constructor blocks instances, since only the static fields are used.
		/// </summary>
		private TeslaLabel()
		{}

		public static string AndBlock = "andblock";
		public static string Entry = "entry";
		public static string FullText = "fulltext";
		public static string ID = "id";
		public static string IDMap = "idmap";
		public static string Output1 = "output1";
		public static string Output2 = "output2";
		public static string PropertyNumber = "propertynumber";
		public static string TeslaAIGroups = "teslaaigroups";
		public static string TeslaPriorityGroups = "teslaprioritygroups";
		public static string TeslaAirfields = "teslaairfields";
		public static string TeslaGroups = "teslagroups";
		public static string TeslaLogic = "teslalogic";
		public static string TeslaObjects = "teslaobjects";
		public static string TeslaTargetGroups = "teslatargetgroups";
	}
}
