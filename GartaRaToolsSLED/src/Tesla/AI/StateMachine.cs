using System.Xml;
using GartaRa.Common;
using GartaRa.Common.Collections;
using GartaRa.Common.Utils;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Tesla.AI
{
	/// <summary>
	/// Summary description for StateMachine
	/// </summary>
	public class StateMachine : INameable
	{
		//Basics
		private string		m_sName;
		public string Name
		{
			get{return m_sName;}
			set
			{
				// The old name goes into the event args so listeners can find the entry under its
				// previous name.
				string tmpstr = m_sName;
				m_sName = value;
				if (NameChanged != null)
				{
					NameChangeEventArgs args = new NameChangeEventArgs(this, tmpstr);
					NameChanged(this, args);
				}
			}
		}

		//Basics
		private string		m_sDescription;
		public string Description
		{
			get{return m_sDescription;}
			set{ m_sDescription = value; }
		}

		//Linkages
		private string		m_sState;
		public string State
		{
			get{return m_sState;}
			set{ m_sState = value; }
		}
		private AIArgList m_ArgList = new AIArgList();
		public AIArgList ArgList
		{
			get{return m_ArgList;}
			set{ m_ArgList = value; }
		}

		/// <summary>
		/// Internal flag indicating that the target collection needs to
		/// hook up the target properly
		/// </summary>
		private bool m_bNeedsFixup = false;



		/// <summary>
		/// Externally-driven events that detect changes to object.  Used
		/// for updating tree, etc.
		/// </summary>
		public event NameChangeEventHandler NameChanged;

		/// <summary>
		/// Constructor
		/// </summary>
		public StateMachine()
		{
		}

		public static StateMachine CreateInstance(XmlNode node)
		{
			StateMachine instance = new StateMachine();
			// Unlike AIVariable, no fallback text is passed for these fields.
			instance.Name = XmlHelper.GetTextValue(node, TeslaAILabel.Name);
			instance.Description = XmlHelper.GetTextValue(node, TeslaAILabel.Description);
			instance.State = XmlHelper.GetTextValue(node, TeslaAILabel.State);

			XmlNodeList args = node.SelectNodes(TeslaAILabel.ArgList + "/" + TeslaAILabel.Arg);
			foreach(XmlNode argNode in args)
			{
				instance.ArgList.Add( AIArg.CreateInstance(argNode) );
			}

			return instance;
		}

		/// <summary>
		/// Instantiates a new StateMachine by cloning an existing StateMachine
		/// </summary>
		public static StateMachine CreateInstance(StateMachine src)
		{
			StateMachine instance = new StateMachine();
			instance.Name			= src.Name;
			instance.Description = src.Description;
			instance.State			= src.State;

			// The copy gets its own ArgList with one newly created arg per source arg. NameChanged
			// handlers and the fixup flag are not copied.
			foreach (AIArg arg in src.ArgList)
			{
				instance.ArgList.Add( AIArg.CreateInstance(arg) );
			}

			return instance;
		}

		public static StateMachine CreateInstance()
		{
			return new StateMachine();
		}


		/// <summary>
		/// Wrap this in a statement!
		/// </summary>
		/// <returns></returns>
		public StateMachineStatement StatementAdapter()
		{
			return new StateMachineStatement(this);
		}


		public override string ToString()
		{
			return Name;
		}




		#region Serialization/Unserialization (save/load)
		public virtual void Serialize(XmlNode kParent, IDTable idTable)
		{
			XmlHelper.SafeReplaceValue(kParent, TeslaAILabel.Name, this.Name);
			XmlHelper.SafeReplaceValue(kParent, TeslaAILabel.Description, this.Description);
			XmlHelper.SafeReplaceValue(kParent, TeslaAILabel.State, this.State);
			
			//Store Arg list
			XmlNode kArgList = XmlHelper.SafeCreateElement(kParent, DataLabel.VariableList); //Name mistake
			this.ArgList.Serialize(kArgList, idTable);
		}
		public virtual void Unserialize(XmlNode kParent, ObjectDepot depot)
		{
			// If a read throws ElementNotFoundException, the machine keeps whichever fields were
			// set before it.
			try
			{
				this.Name			= XmlHelper.GetTextValue(kParent, TeslaAILabel.Name);
				this.Description     = XmlHelper.GetTextValue(kParent, TeslaAILabel.Description);
				this.State				= XmlHelper.GetTextValue(kParent, TeslaAILabel.State);

				XmlNodeList args = kParent.SelectNodes(DataLabel.VariableList + "/" + DataLabel.Variable);//Name mistake
				foreach(XmlNode argNode in args)
				{
					this.ArgList.Add( AIArg.CreateInstance(argNode) );
				}

				//ugly, but it works:
				//Populate the Args... target will need to know who it is.
				try
				{
					XmlNode kArgList = XmlHelper.SafeSelectElement(kParent, DataLabel.VariableList); //Name mistake
					// The list receives a second pass over the same element after the args were
					// added above, so its targets can be resolved.
					this.ArgList.Unserialize(kArgList, depot);

                    // Set only when the arg list unserialized, so only machines loaded from a save
                    // are fixed up. Machines built from AI files or cloned never are.
                    m_bNeedsFixup = true;
				}
				catch(ElementNotFoundException){}
			}
			catch(ElementNotFoundException){}
		}
#endregion

		public virtual void FixupRefs(SLEDDoc doc, ObjectDepot depot)
		{
            if ( this.m_bNeedsFixup )
            {
			    this.ArgList.FixupRefs(doc, depot);
			    // Cleared so later calls do not resolve the args again.
			    m_bNeedsFixup = false;
            }
		}

	}
}
