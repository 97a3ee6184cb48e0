namespace GartaRa.Common.Controls {
	using System;
	using System.Collections;
	using GartaRa.Common.Controls.ViewPanel;

	public class GenericPropertyContained : GenericPropertyHolder, IPropertyContained {

		/// <summary>Array of the parent/owners of this object</summary>
		protected ArrayList m_kParents = new ArrayList();
		
		///<summary>Constructor.</summary>
		public GenericPropertyContained() {}

		public override void DestroyRemote()
		{
			// The parents are copied first because Remove may call RemoveParent and change the
			// list being looped over.
			ArrayList kTemp = new ArrayList(m_kParents);
			
			foreach(IPropertyContainer kParent in kTemp)
			{
				// Communications are turned off around each Remove so that removing from parents
				// sends nothing to the engine; the object's own remote removal comes after.
				TeslaClient.Instance.DisableCommunications = true;
				kParent.Remove(this);
				TeslaClient.Instance.DisableCommunications = false;
			}

			base.DestroyRemote();
		}

		/// <summary>The parents that use this instance.</summary>
		public IList Parents { get { return ArrayList.ReadOnly(m_kParents); } }

		/// <summary>Forces that the provided container at this object as a parent.</summary>
		/// <param name="c">New parent container who owns this instance.</param>
		public virtual void AddParent(IPropertyContainer c) {
			// A container added twice is kept only once.
			if(!m_kParents.Contains(c)) m_kParents.Add(c);
		}

		/// <summary>Remove this instance from the specified parent container.</summary>
		/// <param name="c">Parent container to remove this instance from.</param>
		public virtual void RemoveParent(IPropertyContainer c) {
			if(m_kParents.Contains(c)) m_kParents.Remove(c);
		}
		


	}
}
