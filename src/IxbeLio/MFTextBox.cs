/*
 * TextBox subclass that creates an MFExtention for itself when constructed.
 */
using System.Windows.Forms;

namespace IxbeLio
{
	[System.ComponentModel.DesignerCategory("")]
	public class MFTextBox : TextBox
	{
		public MFExtention mf;
		public MFTextBox()
		{
			mf = new MFExtention(this);
		}
	}
}
