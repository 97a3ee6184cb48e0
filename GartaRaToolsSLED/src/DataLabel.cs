/*
 * Holds a fixed table of string values in public static fields, so other code can refer to a label
 * by its field name instead of repeating the literal. The class keeps no other state and has no
 * methods; every field is read directly through the type. Most values are the lower-cased field
 * name, but some keep mixed case and some differ from their field name, so the value, not the
 * name, is what any comparison sees.
 */
using System;

namespace GartaRa.Tools.SLED
{
/// <summary>
/// Because the fields are static rather than const, they can't serve as switch case labels or
/// attribute arguments, and assigning to one changes the value every later reader gets.
/// </summary>
public class DataLabel
{
	/// <summary>
	/// With only this private constructor, no instance can be created from outside the class;
	/// everything is reached through the static fields.
	/// </summary>
	private DataLabel() {}
	
	public static string AIFiles = "aifiles";
	public static string AIGroup = "aigroup"; // AI group that is in a target group entry
	public static string Airfield = "airfield";
	/// <summary>
	/// Singular and plural pairs such as Airfield and Airfields differ only by the trailing s, so
	/// picking the wrong one addresses a different label rather than failing.
	/// </summary>
	public static string Airfields = "airfields";
	public static string AutoReenable = "autoreenable";
	public static string AutoWave = "autowave"; // This is the point affiliation to automatically make into waves ( a la site 42 )
	public static string AllowAllAlternateWeapons = "allowallalternateweapons";
	public static string AllowAllPlanes = "allowallplanes";
	public static string AllowAllWeapons = "allowallweapons";
	public static string AllowedPlanes = "allowedplanes";
	public static string AllowedWeapons = "allowedweapons";
	public static string AllowedAlternateWeapons = "allowedalternateweapons";
	public static string AllowNoWeapon = "allownoweapon";
	public static string AllowNoAlternateWeapon = "allownoalternateweapon";
	public static string BoundObject = "boundobject";
	public static string Campaign = "campaign";
	/// <summary>
	/// These three keep the field name's mixed case as their value, unlike most of their
	/// neighbours, so lower-casing text before comparing would never match them.
	/// </summary>
	public static string CloudLayerStart = "CloudLayerStart";
	public static string CloudLayerEnd = "CloudLayerEnd";
	public static string CloudThickness = "CloudThickness";
	public static string Conditions = "conditions";
	public static string Condition = "condition";
	public static string Coord1 = "coord1";
	public static string Coord2 = "coord2";
	public static string CustomProperties = "customproperties";
	public static string DataNode = "datanode";
	public static string DataNodes = "datanodes";
	public static string DebugOnly = "debugonly";
	public static string DefaultPlane = "defaultplane";
	public static string DefaultWeapon = "defaultweapon";
	public static string DefaultAlternateWeapon = "defaultalternateweapon";
	public static string DelayLength = "delaylength";
	public static string Description = "description";
	public static string Enabled = "enabled";
	public static string EnvironmentFilename = "environmentfilename";
	public static string EnvironmentObjects = "environmentobjects";
	public static string Filename = "filename";
	public static string Formation = "formation";
	public static string From = "from";
	public static string GateID = "gateid";
	public static string Goal = "goal";
	public static string Goals = "goals";
	public static string GroundObjects = "groundobjects";
	public static string Group = "group";
	public static string Groups = "groups";
	/// <summary>
	/// The value is "Habitat", without the Filename suffix of the field name; TerrainFilename and
	/// VegetationFilename follow the same pattern, while EnvironmentFilename keeps it in its value.
	/// </summary>
	public static string HabitatFilename = "Habitat";
	public static string Height = "height";
	public static string Hidden = "hidden";
	public static string Hour = "hour";
	public static string Important = "important";
	public static string Incremental = "incremental";
	public static string InsigniaFlag = "insigniaflag";
	/// <summary>
	/// This value and LaunchableObjectsStats below are the only pair that differ only in case,
	/// "launchableobjects" against "LaunchableObjects"; an ordinal comparison keeps them apart,
	/// while a case-insensitive one treats them as the same label.
	/// </summary>
	public static string LaunchableObjects = "launchableobjects";
	public static string LaunchableObjectsStats = "LaunchableObjects";
	/// <summary>
	/// The value "LaunchedType" does not match the field name, so searching for the field name's
	/// text will not find places that use this value.
	/// </summary>
	public static string LaunchableObjectType = "LaunchedType";
	public static string Logic = "logic";
	public static string Members = "members";
	public static string MemberName = "membername";
	public static string Minute = "minute";
	public static string Mission = "mission";
	public static string MissionBounds = "missionbounds";
	public static string MissionHeader = "missionheader";
	public static string MissionProperties = "missionproperties";
	public static string MissionMusic = "missionmusic";
	public static string MovableBuildings = "movablebuildings";
	public static string Music = "music";
	public static string Name = "name";
	public static string NextObject = "NextObject";
	public static string Number = "number";
	public static string Object = "object";
	public static string ObjectPools = "objectpools";
	public static string Objects = "objects";
	public static string ObjectStats = "objectstats";
	public static string Output = "output";
	public static string Outputs = "outputs";
	public static string Page = "page";
	public static string Pages = "pages";
	public static string Parameter = "parameter";
	public static string Parameters = "parameters";
	public static string ParentObject = "parentobject";
	public static string Plane = "plane";
	public static string Planes = "planes";
	public static string Player = "player";
	/// <summary>
	/// Player, Player1 and Player2 are three separate values; there are only two numbered player
	/// labels, so a third would need a new field.
	/// </summary>
	public static string Player1 = "player1";
	public static string Player2 = "player2";
	public static string PlayerPermissions = "playerpermissions";
	public static string PreviousObject = "PreviousObject";
	public static string PlayerRoles = "PlayerRoles";
	public static string Priority = "priority";
	public static string PriorityGroup = "prioritygroup";
	public static string IsPriorityGroupActive = "isprioritygroupactive";
	public static string Property = "property";
	public static string Role = "Role";
	public static string RespawnRadius = "respawnradius";
	public static string Scenario = "scenario";
	/// <summary>
	/// SeaLevel holds "OceanHeight", a value unrelated in spelling to its name.
	/// </summary>
	public static string SeaLevel = "OceanHeight";
	public static string Second = "second";
	public static string Segmented = "segmented";
	public static string SequenceID = "sequenceid";
	public static string ShadowName = "ShadowName";
	public static string Ships = "ships";
	public static string SnapToGround = "snaptoground";
	public static string Speech = "speech";
	public static string Skydomes = "skydomes";
	public static string Statement = "statement";
	public static string Statements = "statements";
	public static string StaticObjects = "staticobjects";
	public static string Sun = "Sun";
	public static string TargetGroup = "targetgroup";
	public static string TargetGroupEntry = "targetgroupentry";
	public static string TargetGroups = "targetgroups";
	public static string Team = "team";
	/// <summary>
	/// Team1 to Team4 give four numbered team labels alongside the bare Team, so a fifth team has
	/// no label here.
	/// </summary>
	public static string Team1 = "team1";
	public static string Team2 = "team2";
	public static string Team3 = "team3";
	public static string Team4 = "team4";
	public static string TeamInfo = "teaminfo";

	public static string Template = "template";
	public static string TerrainFilename = "Terrain";
	/// <summary>
	/// The value is "TerrainCustomEffects", longer than the field name, while the next field's
	/// value matches its name exactly.
	/// </summary>
	public static string TerrainEffects = "TerrainCustomEffects";
	public static string TerrainGroundExpLargeEffect = "TerrainGroundExpLargeEffect";
	public static string TextureSet = "textureset";
	public static string TGLFiles = "tglfiles";
	public static string To = "to";
	public static string Trains = "trains";
	public static string Transform = "transform";
	public static string Type = "type";
	public static string UserCreated = "usercreated";
	public static string Value = "value";
	public static string Variable = "variable";
	public static string VariableList = "variablelist";
	public static string Variables = "variables";
	public static string VegetationFilename = "Vegetation";
	public static string Velocity = "velocity";
	public static string VerboseDebug = "verbosedebug";
	public static string Version = "version";
	public static string WaveCount = "wavecount";
	public static string WavePoint = "wavepoint";
	public static string Waypoint = "waypoint";
	public static string Waypoints = "waypoints";
	public static string Weapon = "weapon";
	public static string Width = "width";
	/// <summary>
	/// The two wingman labels keep mixed case, like NextObject and PreviousObject, so they match
	/// only text written with the same capitals.
	/// </summary>
	public static string WingmanState1 = "WingmanState1";
	public static string WingmanState2 = "WingmanState2";
	public static string X = "x";
	public static string Y = "y";
	public static string Zip = "zip";
}
}
