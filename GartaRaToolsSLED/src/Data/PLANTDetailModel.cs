/*
 * A plant component that names a model file. It takes a sequential default name, starts with an
 * empty model name, creates and queries its remote object, and sends each ModelName change through
 * UpdateRemote.
 */
using GartaRa.Common.Controls;
using GartaRa.Common.Controls.ViewPanel;
using GartaRa.Common.TypeEditors;

namespace GartaRa.Tools.SLED.Data
{
	public class PLANTDetailModel : PLANTComponent
	{
		static int ms_iClassCount = 0;

		string m_sModelName;

		public PLANTDetailModel()
		{
			Name = "Model-" + (ms_iClassCount++);
			m_sModelName = "";

			CreateRemote();
			TeslaClient.Instance.QueryRemoteObject( this );
		}

		[ EditProperty( RemoteName = "ModelName", Editor = typeof(FileEditor)) ]
		public string ModelName
		{
			get
			{
				return m_sModelName;
			}
			set
			{
				m_sModelName = value;
				UpdateRemote();
			}
		}
	}
}
