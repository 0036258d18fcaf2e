/*
 * A clickable panel that shows one catalog image above its file name. Clicks on the panel, the
 * picture or the label all go to the owning dialog, which decides the selection and sets
 * isSelected. The isSelected setter recolours the background. The panel also keeps the file name,
 * extension, time, size and catalog index that the static comparison methods sort by.
 */
using System;
using IxbeLio;
using System.Windows.Forms;
using System.Drawing;

namespace findImage
{
    // SelectFilesFromSusieCatalog（サムネイル一覧画面）に表示する
    // サムネイルの画像（pictureBox）と
    // サムネイルのファイル名（label）
    // を一つのパネルにパッケージする。
    // findImageはこのパネルを配列管理して、サムネイルを一覧表示する。
    [System.ComponentModel.DesignerCategory("")]
    public class Thumbnail : Panel
    {
        // パネル全体のサイズ。
        const int WIDTH = 100;
        const int HEIGHT = 128;
        
        // サムネイルのアイコンのサイズ
        // カタログファイルから抜き出したサムネイル画像のうち、
        // 最大の大きさを指定する。
        const int ICON_SIZE = 96;
        /// <summary>
        /// The icon sits at x 2, leaving 2 pixels on each side of the 100-wide panel: 2 + 96 + 2 =
        /// 100.
        /// </summary>
        const int ICON_MARGIN = 3;

        PictureBox pictureBox;
        Label label;

        private bool __isSelected;
        public bool isSelected        // このサムネイルが選択されている時はtrue
        {
            get
            {
                return __isSelected;
            }
            set
            {
                // The setter always recolours, even when the value is unchanged, so the highlight
                // follows every assignment.
                __isSelected = value;
                SetBackColor();
            }
        }
        
        public string thumb_fname { get; private set; }     // サムネイルの元画像のファイル名
        string thumb_ext;       // サムネイルの元画像のファイル名の拡張子部分
        uint thumb_time;        // サムネイルの元画像の時刻。　binaryアクセスしているので、uint32で型指定している。
        long thumb_length;      // サムネイルの元画像のファイルサイズ。
        public Bitmap bitmap { get; private set; }           // このサムネイルのBitmap
        int thumb_no;           // このサムネイルのカタログファイル内でのインデックス番号
        SelectFilesFromSusieCatalog parent;  // サムネイルをクリックした時に呼ばれるサムネイルを管理しているウインドウ
        public int currentNo;   // このサムネイルの並べ順を表す連番。
        
        
        // このサムネイルのビットマップイメージ(bmp)、元画像のファイル名(fname)・時刻(time)・サイズ(length)、
        // カタログファイル内のインデックス(no)、管理するウインドウ(parent)を指定し初期化する。
        public Thumbnail(Bitmap bmp,
                            string fname, uint time, long length,
                            int no, SelectFilesFromSusieCatalog parent)
        {
            // ファイル状態情報を格納する
            thumb_fname = fname;
            // GetExtension keeps the dot and the case, e.g. "a.JPG" gives ".JPG". The extension
            // sorts therefore compare with the case as written.
            thumb_ext = System.IO.Path.GetExtension(fname);
            thumb_time = time;
            thumb_length = length;

            thumb_no = no;
            this.parent = parent;

            // The same Bitmap object is shown in the PictureBox and handed out by GetNextImage.
            bitmap = bmp;

            // パネル全面にサムネイル画像を貼り付けるPictureBoxを配置する。
            // クリックしたらthis.Thumbnail_Clickが呼ばれるようにする。
            pictureBox = new PictureBox();
            pictureBox.Size = new System.Drawing.Size(ICON_SIZE, ICON_SIZE);
            pictureBox.BorderStyle = BorderStyle.None;
            pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            pictureBox.Image = bmp;
            
            pictureBox.Location = new Point(2, ICON_MARGIN);
            // Child controls receive their own clicks, so the handler is attached to the picture
            // and the label as well as to the panel itself.
            pictureBox.Click += this.Thumbnail_Click;
            this.Controls.Add(pictureBox);


            // ２行構成のファイル名を表示するラベルを配置する
            // クリックしたらthis.Thumbnail_Click
            // が呼ばれるようにする
            label = new Label();
            label.Text = fname;
            label.Size = new Size(WIDTH, 32);
            label.Location = new Point(0, pictureBox.Size.Height + ICON_MARGIN * 2);
            label.TextAlign = ContentAlignment.TopCenter;
            label.Click += this.Thumbnail_Click;
            this.Controls.Add(label);

            // パネル全体の大きさを設定しておく。
            this.Size = new Size(WIDTH, HEIGHT);
            
            // 選択状態によってサムネイルの背景色を変えるメソッドを呼ぶ。
            SetBackColor();

            // サムネイル間に余白を設ける（上下左右１）
            this.Margin = new Padding(1);

            // クリックしたらthis.Thumbnail_Click
            // が呼ばれるようにする
            this.Click += Thumbnail_Click;
        }

        private void Thumbnail_Click(object sender, EventArgs e)
        {
            // Each check uses exact equality, so Shift and Ctrl held together make both false and
            // act as a plain click. Any other extra modifier does the same.
            bool shift = Control.ModifierKeys == Keys.Shift;
            bool control = Control.ModifierKeys == Keys.Control;
            
            // shiftキーが押されているかどうか（このサムネイルから
            // 最後にクリックされたサムネイルまでの範囲を選択こするのに使う）と、
            // controlキーが押されているかどうか
            // （今までに選択されていたサムネイルの選択を解除せずこのサムネイルを
            // 新たに選択するのに使う）を渡して、
            // このサムネイルを管理するウインドウのThumbnail_Clickを呼び出す。
            parent.Thumbnail_Click(this, control, shift);
        }
        
        // サムネイルの背景色を変更する
        private void SetBackColor()
        {
            if (isSelected == true)
            {
                BackColor = Color.BlanchedAlmond;
            }
            else
            {
                BackColor = Color.White;
            }
        }

        // カタログファイル内のインデックス番号の昇順
        public static int CompareByNo(Thumbnail a, Thumbnail b)
        {
            // SetSusieCatalog gives every thumbnail a distinct index, so this order has no ties
            // and reproduces catalog order.
            return a.thumb_no.CompareTo(b.thumb_no);
        }

        // ファイル名の昇順
        public static int CompareByFnameUp(Thumbnail a, Thumbnail b)
        {
            // String.CompareTo compares by the current culture, not ordinally.
            return a.thumb_fname.CompareTo(b.thumb_fname);
        }

        // ファイル名の降順
        public static int CompareByFnameDown(Thumbnail a, Thumbnail b)
        {
            // Descending order comes from swapping the arguments, not from negating the result.
            return b.thumb_fname.CompareTo(a.thumb_fname);
        }

        // 拡張子の昇順
        public static int CompareByExtUp(Thumbnail a, Thumbnail b)
        {
            return a.thumb_ext.CompareTo(b.thumb_ext);
        }

        // 拡張子の降順
        public static int CompareByExtDown(Thumbnail a, Thumbnail b)
        {
            return b.thumb_ext.CompareTo(a.thumb_ext);
        }

        // 時刻の昇順
        public static int CompareByTimeUp(Thumbnail a, Thumbnail b)
        {
            return a.thumb_time.CompareTo(b.thumb_time);
        }

        // 時刻の降順
        public static int CompareByTimeDown(Thumbnail a, Thumbnail b)
        {
            return b.thumb_time.CompareTo(a.thumb_time);
        }
        
        // ファイルサイズの昇順
        public static int CompareByLengthUp(Thumbnail a, Thumbnail b)
        {
            return a.thumb_length.CompareTo(b.thumb_length);
        }

        // ファイルサイズの降順
        public static int CompareByLengthDown(Thumbnail a, Thumbnail b)
        {
            return b.thumb_length.CompareTo(a.thumb_length);
        }
    }
}
