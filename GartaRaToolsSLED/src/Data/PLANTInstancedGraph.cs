/*
 * Wraps a node tree as a reusable component. The graph holds a root PLANTNodeComponent, and that
 * root points back at the graph through InstancedGraphOwner. Fixup passes the graph's Owner down
 * to the root before fixing up the root's tree, so Owner has to be set first.
 */
using Belief.Math3D;
using GartaRa.Common.TypeEditors;
using GartaRa.Common.Controls;
using GartaRa.Common.Controls.ViewPanel;

namespace GartaRa.Tools.SLED.Data
{
	public class PLANTInstancedGraph : PLANTComponent
	{
	    private static int ms_iClassCount = 0;

		PLANTNodeComponent			m_kRoot;

		public PLANTInstancedGraph()
		{
			Name = "Template-" + ms_iClassCount;
			
			m_kRoot = null;
			this.CreateRemote();
			TeslaClient.Instance.QueryRemoteObject(this);
		}

		/// <summary>
		/// Builds a bare graph with no name, no remote object and no query; the flag is never read.
		/// </summary>
		public PLANTInstancedGraph(bool bGarbage)
		{
			m_kRoot = null;
		}

		[EditPropertyAttribute(RemoteName="Root", Hidden=true)]
		public PLANTNodeComponent Root
		{
			get
			{
				return m_kRoot;
			}
			set
			{
				// value must not be null, because the back-reference is set on it right away.
				m_kRoot = value;
				m_kRoot.InstancedGraphOwner = this;
			}
		}

        public override void Fixup()
        {
            base.Fixup();
            if (m_kRoot != null)
            {
                m_kRoot.Owner = Owner;
                m_kRoot.Fixup();
            }
        }
	}
}
