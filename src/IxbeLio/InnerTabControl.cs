/*
 * Places and sizes Windows Forms controls relative to other controls. Each wrapper class is a
 * stock control that, when constructed, creates an MFExtention bound to itself and exposes it
 * through the public field mf. An MFExtention computes its control's Location or Size from the
 * edges and margins of anchor controls, and sets its Anchor flags so the layout follows the parent
 * when it resizes. GetAroundControl merges several controls into one bounding box, so a group of
 * controls can serve as a single anchor.
 */
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Windows.Forms;
using System.Drawing;

namespace IxbeLio{
    /// <summary>
    /// Each wrapper below has the same shape: the constructor binds a new MFExtention to the
    /// instance, so layout code calls control.mf.SetLocation and the like.
    /// </summary>
    [DesignerCategory("")]
    public class MFTabControl : TabControl{
        public MFExtention mf;
        public MFTabControl(){
            mf = new MFExtention(this);
        }
    }
    [DesignerCategory("")]
    public class MFTabPage : TabPage{
        public MFExtention mf;
        public MFTabPage(){
            mf = new MFExtention(this);
        }
    }
    [DesignerCategory("")]
    public class MFFlowLayoutPanel : FlowLayoutPanel{
        public MFExtention mf;
        public MFFlowLayoutPanel(){
            mf = new MFExtention(this);
        }
    }
    [DesignerCategory("")]
    public class MFGroupBox : GroupBox {
        public MFExtention mf;
        public MFGroupBox(){
            mf = new MFExtention(this);
        }
    }
    [DesignerCategory("")]
    public class MFPanel : Panel {
        public MFExtention mf;
        public MFPanel(){
            mf = new MFExtention(this);
        }
    }
    [DesignerCategory("")]
    public class MFTableLayoutPanel : TableLayoutPanel {
        public MFExtention mf;
        public MFTableLayoutPanel(){
            mf = new MFExtention(this);
        }
    }
    [DesignerCategory("")]
    public class MFCheckBox : CheckBox {
        public MFExtention mf;
        public MFCheckBox(){
            mf = new MFExtention(this);
        }
    }
    [DesignerCategory("")]
    public class MFComboBox : ComboBox {
        public MFExtention mf;
        public MFComboBox(){
            mf = new MFExtention(this);
        }
    }
    [DesignerCategory("")]
    public class MFLinkLabel : LinkLabel {
        public MFExtention mf;
        public MFLinkLabel(){
            mf = new MFExtention(this);
        }
    }
    [DesignerCategory("")]
    public class MFListBox : ListBox {
        public MFExtention mf;
        public MFListBox(){
            mf = new MFExtention(this);
        }
    }
    [DesignerCategory("")]
    public class MFRadioButton : RadioButton {
        public MFExtention mf;
        public MFRadioButton(){
            mf = new MFExtention(this);
        }
    }
    [DesignerCategory("")]
    public class MFRichTextBox : RichTextBox {
        public MFExtention mf;
        public MFRichTextBox(){
            mf = new MFExtention(this);
        }
    }
    /// <summary>
    /// Holds the one control passed to its constructor and changes only that control's Location,
    /// Size and Anchor.
    /// </summary>
    public class MFExtention{
		private Control obj;

		public MFExtention(Control obj){
			this.obj = obj;
		}

		/// <summary>
		/// Uses the same control as the anchor on both axes.
		/// </summary>
		public void SetLocation(Control anchor, HorizontalLocation h, VerticalLocation v){
			SetLocation(anchor, h, anchor, v);
		}
		/// <summary>
		/// A null anchor leaves that coordinate at 0 and adds no flag for that axis. Positions come
		/// from the anchor's Location, which is relative to the anchor's own parent, so the results
		/// line up when obj has that same parent. The Of and In cases keep a margin gap, while the
		/// Same cases align edges exactly.
		/// </summary>
		public void SetLocation(Control horizontalAnchor, HorizontalLocation h, 
			Control verticalAnchor, VerticalLocation v){
			int x=0, y=0;
			var d = System.Windows.Forms.AnchorStyles.None;
			if(horizontalAnchor != null){
				switch(h){
				case HorizontalLocation.LeftSame:
					x = horizontalAnchor.Location.X;
					d |= System.Windows.Forms.AnchorStyles.Left;
					break;
				case HorizontalLocation.LeftOf:
					// Places obj's right edge to the left of the anchor, with obj's right margin
					// as the gap, and anchors obj to the right.
					x = horizontalAnchor.Location.X - obj.Size.Width - obj.Margin.Right;
					d |= System.Windows.Forms.AnchorStyles.Right;
					break;
				case HorizontalLocation.RightOf:
					x = horizontalAnchor.Location.X + horizontalAnchor.Size.Width + horizontalAnchor.Margin.Right;
					d |= System.Windows.Forms.AnchorStyles.Left;
					break;
				case HorizontalLocation.CenterOf:
					// Example: an anchor at X 10 and 100 wide, with obj 40 wide, gives x = 10 + 30
					// = 40. Anchoring to both Left and Right makes obj stretch along with its
					// parent.
					x = horizontalAnchor.Location.X + (horizontalAnchor.Size.Width - obj.Size.Width)/2;
					d |= System.Windows.Forms.AnchorStyles.Left|System.Windows.Forms.AnchorStyles.Right;
					break;
				case HorizontalLocation.LeftIn:
					x = horizontalAnchor.Location.X + obj.Margin.Left;
					d |= System.Windows.Forms.AnchorStyles.Left;
					break;
				case HorizontalLocation.RightIn:
					x = horizontalAnchor.Location.X + horizontalAnchor.Size.Width - (obj.Size.Width + obj.Margin.Right);
					d |= System.Windows.Forms.AnchorStyles.Right;
					break;
				case HorizontalLocation.RightSame:
					x = horizontalAnchor.Location.X + horizontalAnchor.Size.Width - obj.Size.Width;
					d |= System.Windows.Forms.AnchorStyles.Right;
					break;
				}
			}
			if(verticalAnchor != null){
				switch(v){
				case VerticalLocation.TopSame:
					y = verticalAnchor.Location.Y;
					d |= System.Windows.Forms.AnchorStyles.Top;
					break;
				case VerticalLocation.TopOf:
					// Places obj above the anchor, with obj's bottom margin as the gap.
					y = verticalAnchor.Location.Y - obj.Height - obj.Margin.Bottom;
					d |= System.Windows.Forms.AnchorStyles.Top;
					break;
				case VerticalLocation.BottomOf:
					y = verticalAnchor.Location.Y + verticalAnchor.Size.Height + verticalAnchor.Margin.Bottom;
					d |= System.Windows.Forms.AnchorStyles.Top;
					break;
				case VerticalLocation.CenterOf:
					y = verticalAnchor.Location.Y + (verticalAnchor.Size.Height - obj.Size.Height)/2;
					d |= System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Bottom;
					break;
				case VerticalLocation.TopIn:
					y = verticalAnchor.Location.Y + obj.Margin.Top;
					d |= System.Windows.Forms.AnchorStyles.Top;
					break;
				case VerticalLocation.BottomIn:
					y = verticalAnchor.Location.Y + verticalAnchor.Size.Height - (obj.Size.Height + obj.Margin.Bottom);
					d |= System.Windows.Forms.AnchorStyles.Bottom;
					break;
				case VerticalLocation.BottomSame:
					y = verticalAnchor.Location.Y + verticalAnchor.Size.Height - obj.Size.Height;
					d |= System.Windows.Forms.AnchorStyles.Bottom;
					break;
				}
			}
			// Anchor is assigned rather than combined, so calling this after SetWidth or SetHeight
			// drops the flags they added. Call SetLocation first.
			obj.Location = new System.Drawing.Point(x, y);
			obj.Anchor = d;
		}

        /// <summary>
        /// Builds the bounding box of all given controls and takes the largest margin on each side.
        /// Example: controls at (10,10) 20x20 and (50,5) 10x40 give Location (10,5) and Size 50x40.
        /// </summary>
        static public Control GetAroundControl(params Control[] anchors)
        {
            int x1 = int.MaxValue, x2 = int.MinValue, y1 = int.MaxValue, y2 = int.MinValue;
            int ml = int.MinValue, mr = int.MinValue, mt = int.MinValue, mb = int.MinValue;
            foreach (Control c in anchors)
            {
                if (c.Location.X < x1) x1 = c.Location.X;
                if (c.Location.X + c.Size.Width > x2) x2 = c.Location.X + c.Size.Width;
                if (c.Location.Y < y1) y1 = c.Location.Y;
                if (c.Location.Y + c.Size.Height > y2) y2 = c.Location.Y + c.Size.Height;
                if (c.Margin.Left > ml) ml = c.Margin.Left;
                if (c.Margin.Right > mr) mr = c.Margin.Right;
                if (c.Margin.Top > mt) mt = c.Margin.Top;
                if (c.Margin.Bottom > mb) mb = c.Margin.Bottom;
            }
            // The result is a new control with no parent. It only carries the box and the margins,
            // for use as an anchor.
            return new Control()
            {
                Location = new Point(x1, y1),
                Size = new Size(x2 - x1, y2 - y1),
                Margin = new Padding(ml, mt, mr, mb)
            };

        }

        /// <summary>
        /// Sets the width to the distance between two edge positions and keeps the height. Location
        /// is not changed, so obj must already sit at x1 for its edges to match. Example: x1 63 and
        /// x2 197 give a width of 134.
        /// </summary>
        public void SetWidth(Control leftAnchor, HorizontalLocation hLeft, Control rightAnchor, HorizontalLocation hRight)
        {
            var height = obj.Size.Height;
            var x1 = CalcX(leftAnchor, hLeft);
            var x2 = CalcX(rightAnchor, hRight);
            obj.Size = new System.Drawing.Size(x2 - x1, height);
            obj.Anchor |= AnchorStyles.Left | AnchorStyles.Right;
        }

        /// <summary>
        /// Returns an edge position rather than a placement of obj. The Of cases step outside the
        /// anchor by the anchor's own margin, the In cases step inside by obj's margin, and
        /// CenterOf is the anchor's midpoint. Unlisted values give 0.
        /// </summary>
        int CalcX(Control anchor, HorizontalLocation h){
            int x = 0;
            switch (h){
            case HorizontalLocation.LeftSame:
                x = anchor.Location.X;
                break;
            case HorizontalLocation.LeftOf:
                 x = anchor.Location.X - anchor.Margin.Left;
                break;
            case HorizontalLocation.LeftIn:
                 x = anchor.Location.X + obj.Margin.Left;
                break;
            case HorizontalLocation.RightOf:
                 x = anchor.Location.X + anchor.Size.Width + anchor.Margin.Right;
                break;
            case HorizontalLocation.RightIn:
                 x = anchor.Location.X + anchor.Size.Width - obj.Margin.Right;
                break;
            case HorizontalLocation.RightSame:
                 x = anchor.Location.X + anchor.Size.Width;
                break;
            case HorizontalLocation.CenterOf:
                 x = anchor.Location.X + anchor.Size.Width / 2;
                break;
            }
            return x;
        }

        /// <summary>
        /// Works like SetWidth for the vertical axis: it keeps the width, leaves Location unchanged
        /// and adds Top and Bottom to Anchor.
        /// </summary>
        public void SetHeight(Control topAnchor, VerticalLocation vTop, Control bottomAnchor, VerticalLocation vBottom)
        {
            var width = obj.Size.Width;
            var y1 = CalcY(topAnchor, vTop);
            var y2 = CalcY(bottomAnchor, vBottom);
            obj.Size = new System.Drawing.Size(width, y2 - y1);
            obj.Anchor |= AnchorStyles.Top | AnchorStyles.Bottom;
        }

        /// <summary>
        /// Works like CalcX on the vertical axis, with TopOf stepping above the anchor by its top
        /// margin and BottomIn stepping inside by obj's bottom margin.
        /// </summary>
        int CalcY(Control anchor, VerticalLocation v){
            int y = 0;
            switch (v)
            {
            case VerticalLocation.TopSame:
                y = anchor.Location.Y;
                break;
            case VerticalLocation.TopOf:
                y = anchor.Location.Y-anchor.Margin.Top;
                break;
            case VerticalLocation.TopIn:
                y = anchor.Location.Y+obj.Margin.Top;
                break;
            case VerticalLocation.BottomOf:
                y = anchor.Location.Y + anchor.Size.Height + anchor.Margin.Bottom;
                break;
            case VerticalLocation.BottomIn:
                y = anchor.Location.Y + anchor.Size.Height - obj.Margin.Bottom;
                break;
            case VerticalLocation.BottomSame:
                y = anchor.Location.Y + anchor.Size.Height;
                break;
            case VerticalLocation.CenterOf:
                y = anchor.Location.Y + anchor.Size.Height / 2;
                break;
            }
            return y;
        }
    }
}
