/*
 * PictureBox subclass that creates an MFExtention for itself when constructed.
 */
using System.Windows.Forms;

namespace IxbeLio
{
	[System.ComponentModel.DesignerCategory("")]
	public class MFPictureBox : PictureBox
	{
		public MFExtention mf;
		public MFPictureBox()
		{
			mf = new MFExtention(this);
		}
	}
}
