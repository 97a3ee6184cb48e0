namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// Names of the traits that the editor itself gives to trait holders.
	/// </summary>
	public class ObjectTrait
	{
		public const string IsObject = "IsObject";
		public const string IsGroup = "IsGroup";
		public const string IsAIGroup = "IsAIGroup";
		public const string HasAI = "HasAI";
	}
}
