/*
 * A dialog that shows every thumbnail read from a catalog file through SusieCat and lets the user
 * pick several. SetSusieCatalog fills thumbnailList and calls SortAndDisplay, which sorts by the
 * chosen order and renumbers currentNo to match each list index. Clicks on a Thumbnail come back
 * through Thumbnail_Click, which updates the selection. After the dialog closes with OK, the
 * caller pulls the selected images one at a time with GetNextImage. The chosen order is static, so
 * the next dialog opens with the same sort.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using IxbeLio;
using System.Windows.Forms;

namespace findImage
{
    public partial class SelectFilesFromSusieCatalog : Form
    {
        // サムネイル集合を描画するパネルで横幅・縦幅が足りない分
        // ウインドウサイズを変更したときにこの分だけスクロールバーを表示させる。
        int flowLayoutPanel_horizontalMargin = 0;
        /// <summary>
        /// Both margins are measured once after InitializeComponent so that resizing keeps the same
        /// gap around the panel. At the designer sizes (583x354 client, 562x242 panel) they are 21
        /// and 112.
        /// </summary>
        int flowLayoutPanel_verticalMargin = 0;

        enum SortType
        {
            none,
            FnameUp,
            FnameDown,
            ExtUp,
            ExtDown,
            TimeUp,
            TimeDown,
            LengthUp,
            LengthDown,
        }
        /// <summary>
        /// Static, so the choice survives between dialog instances. The constructor checks the
        /// radio button matching it.
        /// </summary>
        static SortType lastSortType;
        /// <summary>
        /// Holds the display position (currentNo) of the last clicked thumbnail, which is the
        /// anchor for shift-click ranges.
        /// </summary>
        int lastSelectNo = 0;
        /// <summary>
        /// The cursor GetNextImage uses in thumbnailList. OK resets it to 0, so each pass starts
        /// from the first displayed thumbnail.
        /// </summary>
        int lastGetNo = 0;

        List<Thumbnail> thumbnailList = new List<Thumbnail>();
        
        public bool isCancel { get; private set; } // キャンセルボタンが押されたら真
        
        public SelectFilesFromSusieCatalog()
        {
            InitializeComponent();

            // Starts true, so a window closed any way other than OK counts as cancelled and
            // GetNextImage returns false.
            isCancel = true;
            flowLayoutPanel_horizontalMargin  = this.ClientRectangle.Width - this.flowLayoutPanelCatalog.Width;
            flowLayoutPanel_verticalMargin    = this.ClientRectangle.Height - this.flowLayoutPanelCatalog.Height;

            // Each Tag is set before Checked because setting Checked raises CheckedChanged, whose
            // handler casts Tag to SortType. Here that handler sorts the still empty list.
            radioButtonSusie.Tag        = SortType.none;
            radioButtonSusie.Checked    = lastSortType == SortType.none;
            radioButtonFilenameUp.Tag   = SortType.FnameUp;
            radioButtonFilenameUp.Checked = lastSortType == SortType.FnameUp;
            radioButtonFilenameDown.Tag = SortType.FnameDown;
            radioButtonFilenameDown.Checked = lastSortType == SortType.FnameDown;
            radioButtonExtnameUp.Tag    = SortType.ExtUp;
            radioButtonExtnameUp.Checked = lastSortType == SortType.ExtUp;
            radioButtonExtnameDown.Tag  = SortType.ExtDown;
            radioButtonExtnameDown.Checked = lastSortType == SortType.ExtDown;
            radioButtonDateUp.Tag       = SortType.TimeUp;
            radioButtonDateUp.Checked   = lastSortType == SortType.TimeUp;
            radioButtonDateDown.Tag     = SortType.TimeDown;
            radioButtonDateDown.Checked = lastSortType == SortType.TimeDown;
            radioButtonSizeUp.Tag       = SortType.LengthUp;
            radioButtonSizeUp.Checked   = lastSortType == SortType.LengthUp;
            radioButtonSizeDown.Tag     = SortType.LengthDown;
            radioButtonSizeDown.Checked = lastSortType == SortType.LengthDown;
        }
        // カタログファイルからサムネイルを生成し、
        // サムネイルリストを作る。
        public void SetSusieCatalog(string fname)
        {
            using (SusieCat susieCat = new SusieCat(fname))
            {
                int no = 0;

                // カタログに含まれる個々の画像にアクセスする
                while (susieCat.NextThumb())
                {
                    // 1つの画像のサムネイルを生成し、サムネイルリストに追加する。
                    Bitmap bmp = susieCat.getBitmap();
                    // no records catalog order, which CompareByNo restores for the unsorted
                    // choice.
                    Thumbnail thumb = new Thumbnail(bmp, susieCat.fname, susieCat.time, susieCat.length, no, this);
                    thumbnailList.Add(thumb);
                    ++no;
                }
            }
            SortAndDisplay();
        }
        // ソートを行い、サムネイル一覧の表示を更新する。
        private void SortAndDisplay()
        {
            Comparison<Thumbnail> comparison;
            switch (lastSortType)
            {
                case SortType.none:
                    comparison = new Comparison<Thumbnail>(Thumbnail.CompareByNo);
                    break;
                case SortType.FnameUp:
                    comparison = new Comparison<Thumbnail>(Thumbnail.CompareByFnameUp);
                    break;
                case SortType.FnameDown:
                    comparison = new Comparison<Thumbnail>(Thumbnail.CompareByFnameDown);
                    break;
                case SortType.ExtUp:
                    comparison = new Comparison<Thumbnail>(Thumbnail.CompareByExtUp);
                    break;
                case SortType.ExtDown:
                    comparison = new Comparison<Thumbnail>(Thumbnail.CompareByExtDown);
                    break;
                case SortType.TimeUp:
                    comparison = new Comparison<Thumbnail>(Thumbnail.CompareByTimeUp);
                    break;
                case SortType.TimeDown:
                    comparison = new Comparison<Thumbnail>(Thumbnail.CompareByTimeDown);
                    break;
                case SortType.LengthUp:
                    comparison = new Comparison<Thumbnail>(Thumbnail.CompareByLengthUp);
                    break;
                case SortType.LengthDown:
                    comparison = new Comparison<Thumbnail>(Thumbnail.CompareByLengthDown);
                    break;
                default:
                    comparison = null;
                    break;
            }

            // List.Sort is not stable, so thumbnails with equal keys can come out in any order.
            thumbnailList.Sort(comparison);

            flowLayoutPanelCatalog.Controls.Clear();
            for (int i = 0; i < this.thumbnailList.Count; ++i)
            {
                Thumbnail thumb = this.thumbnailList[i];
                // currentNo must equal the list index, because Thumbnail_Click indexes
                // thumbnailList directly by the range min..max.
                thumb.currentNo = i;
                flowLayoutPanelCatalog.Controls.Add(thumb);
            }
        }

        // サムネイルがクリックされた時に呼ばれる
        // shiftキーが押されている時（shift = true）は、
        // sender（クリックした画像）とlastSelectNo（直前にクリックした画像）の間にあるサムネイルを全て
        // 選択済みにする。それ以外のサムネイルには触れない。
        // ctrlキーが押されている時（control = true）は、他のサムネイルの選択を解除せず、
        // senderを選択済みにする。
        // どちらも押されていない時は、他のサムネイルの選択を解除し、senderを選択する。
        // いずれの場合でも、sender（クリックした画像）を最後にクリックした画像としてlastSelectNoに記録する。
        public void Thumbnail_Click(Thumbnail sender, bool control, bool shift)
        {
            if (shift)
            {
                int min, max;
                // Example: anchor 2 and a click on 5 give min 2 and max 5, so positions 2 to 5 are
                // selected. Selections outside that range are left as they were.
                Misc.GetMinMax(sender.currentNo, lastSelectNo, out min, out max);
                
                for (int i = min; i <= max; ++i)
                {
                    thumbnailList[i].isSelected = true;
                }
            }
            else if (control)
            {
                sender.isSelected = true;
            }
            else
            {
                foreach (Thumbnail ctrl in thumbnailList)
                {
                    ctrl.isSelected = false;
                }
                sender.isSelected = true;
            }
            
            lastSelectNo = sender.currentNo;
        }
        
        // サムネイルリストを前回の続きから走査していき、
        // 選択状態になっているサムネイルがあれば
        // trueを返し、そのサムネイル画像（Bitmap）を
        // out指定したbmpに格納する。
        public bool GetNextImage(out Bitmap bmp, out string fname)
        {
            bmp = null;
            fname = null;

            // キャンセルボタンが押されていたら
            // falseを返す。
            if (isCancel == true)
            {
                return false;
            }

            // サムネイルリストを走査していく
            for(; lastGetNo < this.thumbnailList.Count; )
            {
                // The post-increment moves the cursor past this entry before any return, so the
                // next call resumes just after it.
                int no = lastGetNo++;

                // 選択状態になっているものが見つかった
                if(thumbnailList[no].isSelected == true)
                {
                    //out指示されたbmpに、
                    // サムネイルの画像データを格納する。
                    bmp = thumbnailList[no].bitmap;
                    fname = thumbnailList[no].thumb_fname;
                    return true;
                }
            }

            // 全てのサムネイルを走査したが、
            // 選択状態になっているものはなかった。
            return false;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            isCancel = true;
            this.Close();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            isCancel = false;
            lastGetNo = 0;
            this.Close();
        }

        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            SortType newSortType = (SortType)((RadioButton)sender).Tag;
            lastSortType = newSortType;
            // Sorting moves every thumbnail to a new position, so the shift-click anchor restarts
            // at the first one.
            lastSelectNo = 0;
            SortAndDisplay();
        }

        private void SelectFilesFromSusieCatalog_Resize(object sender, EventArgs e)
        {
            // Keeps the measured margins fixed. A 683x454 client, for example, gives a 662x342
            // panel.
            this.flowLayoutPanelCatalog.Size = new Size(this.ClientRectangle.Width - this.flowLayoutPanel_horizontalMargin,
                                                        this.ClientRectangle.Height - this.flowLayoutPanel_verticalMargin);
        }
    }
}
