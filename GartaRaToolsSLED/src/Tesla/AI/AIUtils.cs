using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using GartaRa.Tools.SLED;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Tesla.AI
{
	/// <summary>
	/// Helper functions that load AI state machines and states from the mission's AI files.
	/// </summary>
	public class AIUtils
	{
		/// <summary>
		/// Private constructor: the class holds only static helpers and is never instantiated.
		/// </summary>
		private AIUtils()
		{
		}

		/// <summary>
		/// Gets the complete list of StateMachines
		/// </summary>
		/// <returns></returns>
		public static StateMachineCollection GetAvailableStateMachines(SLEDDoc doc)
		{
			StateMachineCollection collStateMachines = new StateMachineCollection();
			PopulateStateMachineCollectionFromSLEDDoc(collStateMachines, doc);
			// Defaults come from the states, which GetAvailableStates loads separately, so every
			// AI file is read twice. This must run after the machines are populated, or there are
			// no args to fill.
			AssignDefaultValues( collStateMachines, GetAvailableStates(doc) );

			return collStateMachines;
		}

		/// <summary>
		/// Gets the complete list of StateMachines that have the specified genus
		/// </summary>
		/// <returns></returns>
		public static StateMachineCollection GetAvailableStateMachines(SLEDDoc doc, string sTargetGenus)
		{
			StateMachineCollection collStateMachines = new StateMachineCollection();
			PopulateStateMachineCollectionFromSLEDDoc(collStateMachines, doc, sTargetGenus);
			// Same two passes over the AI files as the unfiltered overload, with only
			// genus-matching machines receiving defaults.
			AssignDefaultValues( collStateMachines, GetAvailableStates(doc) );

			return collStateMachines;
		}


		/// <summary>
		/// Ensures that the default values of every argument are filled in
		/// from the value of the variable the argument targets.
		/// </summary>
		private static void AssignDefaultValues(StateMachineCollection colStateMachines, AIStateCollection colStates)
		{
			foreach (StateMachine kStateMachine in colStateMachines )
			{
				foreach (AIArg kArg in kStateMachine.ArgList)
				{
					// Args whose target state or variable is not found are left with their
					// existing value.
					AIState kState = colStates[kArg.TargetState];
					if (kState != null)
					{
						AIVariable kVariable = kState.VariableList[kArg.TargetName];
						if (kVariable != null)
						{
							kArg.ExtractParameterValueFromString(kVariable.Value);
						}
					}
				}
			}
		}


		/// <summary>
		/// One of the two parsing functions that populates a collection
		/// of state machines from all loaded mission files.
		/// </summary>
		/// <param name="doc"></param>
		private static void PopulateStateMachineCollectionFromSLEDDoc(StateMachineCollection collection, SLEDDoc doc)
		{
			// Checks the active document, not the doc argument: with no active document the
			// collection stays empty whatever doc is passed.
			if (MainForm.ActiveSLEDDoc == null)
				return;

			foreach (string s in doc.MissionProperties.AIFiles)
			{
				XmlDocument kXml = new XmlDocument();
				// With no resolver, DTDs and external entities referenced by an AI file are not
				// fetched while loading.
				kXml.XmlResolver = null;

				try
				{
					// Plain concatenation, so the separator must come from TeslaDir or the file
					// entry. Only a missing file is caught: the message is shown and the loop
					// moves to the next file. Malformed XML or a missing directory propagates.
					kXml.Load(App.TeslaDir + s);
					XmlNodeList nodes = kXml.SelectNodes(TeslaAILabel.RootTag + "/" + TeslaAILabel.StateMachines + "/" + TeslaAILabel.StateMachine);
					foreach (XmlNode node in nodes)
					{
						collection.Add(StateMachine.CreateInstance(node));
					}
				}
				catch (FileNotFoundException fnfe)
				{
					MessageBox.Show("File '" + fnfe.FileName + "' could not be found", "Could not load AI file");
				}
			}
		}

		/// <summary>
		/// One of the two parsing functions that populates a collection
		/// of state machines from all loaded mission files.  Excludes those
		/// that do not have the specified genus
		/// </summary>
		/// <param name="doc"></param>
		private static void PopulateStateMachineCollectionFromSLEDDoc(StateMachineCollection collection, SLEDDoc doc, string sTargetGenus)
		{
			if (MainForm.ActiveSLEDDoc == null)
				return;

			foreach (string s in doc.MissionProperties.AIFiles)
			{
				XmlDocument kXml = new XmlDocument();
				kXml.XmlResolver = null;

				try
				{
					kXml.Load(App.TeslaDir + s);
					XmlNodeList nodes = kXml.SelectNodes(TeslaAILabel.RootTag + "/" + TeslaAILabel.StateMachines + "/" + TeslaAILabel.StateMachine);
					foreach (XmlNode node in nodes)
					{
						// A machine with no ValidGenus/Genus entries is never included.
						XmlNodeList listNodes = node.SelectNodes(TeslaAILabel.ValidGenus + "/" + TeslaAILabel.Genus );
						bool bValidForGenus = false;
						foreach (XmlNode listNode in listNodes)
						{
							// Case-sensitive exact match; a null target genus matches nothing.
							if ( listNode.InnerText.Equals(sTargetGenus) )
							{
								bValidForGenus = true;
								break;
							}
						}

						if (bValidForGenus)
							collection.Add(StateMachine.CreateInstance(node));
					}
				}
				catch (FileNotFoundException fnfe)
				{
					MessageBox.Show("File '" + fnfe.FileName + "' could not be found", "Could not load AI file");
				}
			}			
		}



		/// <summary>
		/// AIStates hold all available states.  Each the states that might be referenced
		/// by a StateMachineInfo adapter.  
		/// They are the union of all the AIStates from all mission files.
		/// They define the target states, variables, and variable values that
		/// can be used to execute an individual machine.
		/// </summary>
		public static AIStateCollection GetAvailableStates(SLEDDoc doc)
		{
			AIStateCollection collStates = new AIStateCollection();

			PopulateStateCollectionFromSLEDDoc(collStates, doc);

			return collStates;
		}


		/// <summary>
		/// Populates a collection of states from all loaded mission files.
		/// </summary>
		/// <param name="doc"></param>
		private static void PopulateStateCollectionFromSLEDDoc(AIStateCollection collection, SLEDDoc doc)
		{
			if (MainForm.ActiveSLEDDoc == null)
				return;

			foreach (string s in doc.MissionProperties.AIFiles)
			{
				XmlDocument kXml = new XmlDocument();
				kXml.XmlResolver = null;

				try
				{
					kXml.Load(App.TeslaDir + s);
					// The paths are relative to the document, so the root element must be the
					// AIStateInfo tag.
					PopulateStateCollectionFromXML( collection, kXml );
				}
				catch (FileNotFoundException fnfe)
				{
					MessageBox.Show("File '" + fnfe.FileName + "' could not be found", "Could not load AI file");
				}
			}
		}

		/// <summary>
		/// Scans the XML Document 
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="kParent"></param>
		private static void PopulateStateCollectionFromXML(AIStateCollection collection, XmlNode kParent)
		{
			System.Xml.XmlNode	kRoot = kParent;
			// States from every file are added as found; names repeated across files are all kept.
			XmlNodeList	nodes = kRoot.SelectNodes(TeslaAILabel.RootTag + "/" + TeslaAILabel.States + "/" + TeslaAILabel.State);
			foreach (XmlNode node in nodes)
			{
				collection.Add(AIState.CreateInstance(node));
			}
		}



	}
}
