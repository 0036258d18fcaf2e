/*
 * DataGridView subclass that creates an MFExtention for itself when constructed.
 */
using System.Windows.Forms;

namespace IxbeLio
{
	[System.ComponentModel.DesignerCategory("")]
	public class MFDataGridView :DataGridView
	{
		public MFExtention mf;
		public MFDataGridView()
		{
			mf = new MFExtention(this);
		}
	}
}
