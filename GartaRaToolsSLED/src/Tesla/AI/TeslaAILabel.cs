/*
 * Element names shared by the AI XML readers and writers. AIUtils joins RootTag, StateMachines and
 * StateMachine into the path AIStateInfo/StateMachines/StateMachine, and builds the States/State
 * path the same way.
 */
using System;

namespace GartaRa.Tools.SLED.Tesla.AI
{
	/// <summary>
	/// Literals and strings in the TeslaAIStateInfo*.xml files
	/// </summary>
	public class TeslaAILabel
	{
		//AIStateInfo.xml tags
		public static string ArgList = "ArgList";
		public static string Arg = "Arg";
		public static string Description = "Description";
		public static string Genus = "Genus";
		public static string Name = "Name";
		public static string Required = "Required";
		/// <summary>
		/// Root element of each AI file; every selection path starts here, so a file with a
		/// different root yields no states or machines.
		/// </summary>
		public static string RootTag = "AIStateInfo";
		public static string State = "State";
		public static string States = "States";
		public static string StateMachine = "StateMachine";
		public static string StateMachines = "StateMachines";
		public static string TargetName = "TargetName";
		public static string Targets = "Targets";
		public static string TargetState = "TargetState";
		public static string Type = "Type";
		public static string ValidGenus = "ValidGenus";
		public static string Value = "Value";
		public static string Variable = "Variable";
		public static string VariableList = "VariableList";
	}
}
