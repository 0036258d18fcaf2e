/*
 * Builds one search tab: an image to search for arrives by paste, drop, file dialog, typed path or
 * a .sue catalog pick, and SetImage hands it to this page's SearchData and shows its thumbnail.
 * Results come in through CheckImage, which may run off the UI thread and sends every change to
 * corrList and the grid through mainWindow.Invoke. Both stay sorted by corr, highest first, capped
 * at mainWindow.maxCandidate, and row n always matches node n. Clicking a row shows its path, and
 * opening launches a viewer, with a fallback for archived thumbnails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace findImage
{
	/// <summary>
	/// Each My* control adds a tabPage back-reference, so a handler can reach the owning page by
	/// casting its sender.
	/// </summary>
	[System.ComponentModel.DesignerCategory("")]
	public class MyLabel : IxbeLio.MFLabel
	{
		public MyTabPage tabPage;
	}
	[System.ComponentModel.DesignerCategory("")]
	public class MyButton : IxbeLio.MFButton
	{
		public MyTabPage tabPage;
	}
	[System.ComponentModel.DesignerCategory("")]
	public class MyTextBox : IxbeLio.MFTextBox
	{
		public MyTabPage tabPage;
	}
	[System.ComponentModel.DesignerCategory("")]
	public class MyPictureBox : IxbeLio.MFPictureBox
	{
		public MyTabPage tabPage;
	}
	[System.ComponentModel.DesignerCategory("")]
	public class MyDataGridView : IxbeLio.MFDataGridView
	{
		public MyTabPage tabPage;
		/// <summary>
		/// Reports whether the protected vertical scroll bar is enabled, not whether it is visible.
		/// </summary>
		public bool HasVerticalScrollBar()
		{
			return this.VerticalScrollBar.Enabled;
		}
	}

	[System.ComponentModel.DesignerCategory("")]
	public class MyTabPage : IxbeLio.MFTabPage
	{
		MainWindow mainWindow;

		/// <summary>
		/// One result row: fname is the same string shown in the path column, and catalogFname plus
		/// thumbFname identify the match for duplicate checks.
		/// </summary>
		private class CorrData
		{
			public double corr;
			public string fname; // thumbnail image ファイル名（アーカイブの場合はアーカイブ名＋thumbFname）
			public string catalogFname; // Susieカタログ名
			public string thumbFname; // thumbnail image ファイル名 
			public bool isArchived; // アーカイブか？
		};
		public SearchData searchData;
		/// <summary>
		/// Lowest corr in corrList after each CheckImage, and 0 after Clear. It is only compared
		/// once the list has reached maxCandidate.
		/// </summary>
		private double minCorr;
		/// <summary>
		/// Node n describes grid row n, and GetCurrentSelectedCorrData depends on that order.
		/// </summary>
		private LinkedList<CorrData> corrList;

		MyPictureBox pictureBox = new MyPictureBox();
		MyButton buttonPasteImage = new MyButton();
		MyLabel labelImageToSearch = new MyLabel();
		MyTextBox textBoxImageToSearch = new MyTextBox();
		MyLabel labelSelectedImage = new MyLabel();
		MyTextBox textBoxSelectedImage = new MyTextBox();
		MyButton buttonRefImageToSearch = new MyButton();
		MyButton buttonOpenSelectedImage = new MyButton();
		MyButton buttonCloseSearch = new MyButton();
		MyDataGridView gridView = new MyDataGridView();

		/// <summary>
		/// Clear must come after corrList is assigned, because it clears corrList. The grid already
		/// exists, since it is a field initializer.
		/// </summary>
		public MyTabPage(MainWindow mainWindow)
		{
			Text = "検索画像";
			this.mainWindow = mainWindow;
			searchData = new SearchData(mainWindow, this);
			corrList = new LinkedList<CorrData>();
			Clear();

			Size = new Size(1000, 1000);

			pictureBox.tabPage = this;
			pictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			pictureBox.BackColor = Color.Ivory;
			pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
			pictureBox.TabStop = false;
			// Every mf placement call names this page or a control set up earlier in the
			// constructor as its reference.
			pictureBox.mf.SetLocation(this, IxbeLio.HorizontalLocation.LeftIn, IxbeLio.VerticalLocation.TopIn);
			pictureBox.Size = new Size(98, 98);
			pictureBox.AllowDrop = true;
			pictureBox.DragEnter += new System.Windows.Forms.DragEventHandler(this.pictureBox_DragEnter);
			pictureBox.DragDrop += new System.Windows.Forms.DragEventHandler(this.pictureBox_DragDrop);
			this.Controls.Add(pictureBox);

			buttonPasteImage.tabPage = this;
			buttonPasteImage.Text = "クリップボード内の画像を貼り付け";
			buttonPasteImage.Size = new Size(178, 23);
			buttonPasteImage.mf.SetLocation(pictureBox, IxbeLio.HorizontalLocation.RightOf, IxbeLio.VerticalLocation.TopSame);
			buttonPasteImage.Click += new System.EventHandler(this.buttonPasteImage_Click);
			this.Controls.Add(buttonPasteImage);

			labelImageToSearch.Text = "検索画像/";
			labelImageToSearch.Size = new Size(53, 12);
			labelImageToSearch.mf.SetLocation(buttonPasteImage, IxbeLio.HorizontalLocation.LeftSame, IxbeLio.VerticalLocation.BottomOf);
			this.Controls.Add(labelImageToSearch);

			buttonRefImageToSearch.tabPage = this;
			buttonRefImageToSearch.Text = "参照…";
			buttonRefImageToSearch.Size = new Size(75, 23);
			buttonRefImageToSearch.mf.SetLocation(this, IxbeLio.HorizontalLocation.RightIn, labelImageToSearch, IxbeLio.VerticalLocation.BottomOf);
			buttonRefImageToSearch.Click += new System.EventHandler(this.buttonRefImageToSearch_Click);
			this.Controls.Add(buttonRefImageToSearch);

			textBoxImageToSearch.tabPage = this;
			textBoxImageToSearch.Text = "検索画像(を含むSusieサムネイル)をここか左の枠にドロップ";
			textBoxImageToSearch.mf.SetLocation(labelImageToSearch, IxbeLio.HorizontalLocation.LeftSame, buttonRefImageToSearch, IxbeLio.VerticalLocation.CenterOf);
			textBoxImageToSearch.mf.SetWidth(pictureBox, IxbeLio.HorizontalLocation.RightOf, buttonRefImageToSearch, IxbeLio.HorizontalLocation.LeftOf);
			textBoxImageToSearch.AllowDrop = true;
			textBoxImageToSearch.DragEnter += new System.Windows.Forms.DragEventHandler(this.textBoxImageToSearch_DragEnter);
			textBoxImageToSearch.DragDrop += new System.Windows.Forms.DragEventHandler(this.textBoxImageToSearch_DragDrop);
			textBoxImageToSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxImageToSearch_KeyDown);
			this.Controls.Add(textBoxImageToSearch);

			labelSelectedImage.Text = "選択画像";
			labelSelectedImage.Size = new Size(53, 12);
			labelSelectedImage.mf.SetLocation(textBoxImageToSearch, IxbeLio.HorizontalLocation.LeftSame, IxbeLio.VerticalLocation.BottomOf);
			this.Controls.Add(labelSelectedImage);

			buttonOpenSelectedImage.tabPage = this;
			buttonOpenSelectedImage.Text = "開く";
			buttonOpenSelectedImage.Size = new Size(75, 23);
			buttonOpenSelectedImage.mf.SetLocation(this, IxbeLio.HorizontalLocation.RightIn, labelSelectedImage, IxbeLio.VerticalLocation.BottomOf);
			buttonOpenSelectedImage.Click += new System.EventHandler(this.buttonOpenSelectedImage_Click);
			this.Controls.Add(buttonOpenSelectedImage);

			textBoxSelectedImage.tabPage = this;
			textBoxSelectedImage.mf.SetLocation(labelSelectedImage, IxbeLio.HorizontalLocation.LeftSame, buttonOpenSelectedImage, IxbeLio.VerticalLocation.CenterOf);
			textBoxSelectedImage.mf.SetWidth(pictureBox, IxbeLio.HorizontalLocation.RightOf, buttonOpenSelectedImage, IxbeLio.HorizontalLocation.LeftOf);
			this.Controls.Add(textBoxSelectedImage);

			buttonCloseSearch.tabPage = this;
			buttonCloseSearch.Text = "x";
			buttonCloseSearch.TextAlign = ContentAlignment.MiddleCenter;
			buttonCloseSearch.Font = new Font("MS UI Gothic", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 128);
			buttonCloseSearch.Size = new Size(20, 18);
			buttonCloseSearch.mf.SetLocation(this, IxbeLio.HorizontalLocation.RightIn, IxbeLio.VerticalLocation.TopIn);
			buttonCloseSearch.Click += new System.EventHandler(this.buttonCloseSearch_Click);
			this.Controls.Add(buttonCloseSearch);

			gridView.tabPage = this;
			// The grid's left, right and top references are one control derived from the picture
			// box, the selected-image box and the open button. Its bottom reference is the page
			// itself.
			Control aroundControl = IxbeLio.MFExtention.GetAroundControl(new System.Windows.Forms.Control[] { pictureBox, textBoxSelectedImage, buttonOpenSelectedImage});
			gridView.mf.SetLocation(aroundControl, IxbeLio.HorizontalLocation.LeftSame, aroundControl, IxbeLio.VerticalLocation.BottomOf);
			gridView.mf.SetWidth(aroundControl, IxbeLio.HorizontalLocation.LeftSame, aroundControl, IxbeLio.HorizontalLocation.RightSame);
			gridView.mf.SetHeight(aroundControl, IxbeLio.VerticalLocation.BottomOf, this, IxbeLio.VerticalLocation.BottomIn);

			gridView.AllowUserToAddRows = false;
			gridView.AllowUserToResizeColumns = false;
			gridView.AllowUserToResizeRows = false;
			gridView.MultiSelect = false;
			gridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			gridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.gridView_CellPainting);
			gridView.RowHeadersWidth = 40;
			gridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			// The row height and the thumbnail column width are both 97, which gives each
			// thumbnail a square cell.
			gridView.RowTemplate.Height = 97;
			gridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			gridView.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			gridView.BorderStyle = BorderStyle.FixedSingle;
			{
				// The image column is added first so that it sits at index 0 (GRID_THUMB). The
				// loop below adds indices 1 and 2 for GRID_CORR and GRID_PATH.
				DataGridViewImageColumn col = new DataGridViewImageColumn();
				col.ImageLayout = DataGridViewImageCellLayout.Normal;
				gridView.Columns.Add(col);
			}
			for (int i = 1; i < 3; i++)
			{
				DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
				gridView.Columns.Add(col);
			}
			gridView.Columns[GRID_THUMB].Name = "サムネイル";
			gridView.Columns[GRID_THUMB].Width = 97;
			gridView.Columns[GRID_THUMB].SortMode = DataGridViewColumnSortMode.NotSortable;
			gridView.Columns[GRID_CORR].Name = "類似度";
			gridView.Columns[GRID_CORR].Width = 64;
			gridView.Columns[GRID_CORR].SortMode = DataGridViewColumnSortMode.NotSortable;
			gridView.Columns[GRID_PATH].Name = "ファイル名";
			gridView.Columns[GRID_PATH].SortMode = DataGridViewColumnSortMode.NotSortable;
			gridView.Columns[GRID_PATH].DefaultCellStyle.WrapMode = DataGridViewTriState.True;
			// The path column fills the remaining width and wraps long paths inside the 97-pixel
			// rows.
			gridView.Columns[GRID_PATH].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

			gridView.Click += new System.EventHandler(this.gridView_Click);
			gridView.DoubleClick += new System.EventHandler(this.gridView_DoubleClick);
			this.Controls.Add(gridView);

		}
		private void gridView_Click(object sender, EventArgs e)
		{
			// With no current cell this returns null, which empties the box.
			textBoxSelectedImage.Text = GetCurrentSelectedFname();
		}
		private void gridView_DoubleClick(object sender, EventArgs e)
		{
			OpenSelectedImage();
		}
		private void buttonOpenSelectedImage_Click(object sender, System.EventArgs e)
		{
			OpenSelectedImage();

		}
		private void buttonPasteImage_Click(object sender, EventArgs e)
		{
			// Each input handler returns at once while the main window is busy. ManageButtonEnable
			// also disables these controls.
			if (mainWindow.IsBusy()) return;
			// 「クリップボード内の画像を貼り付け」ボタンを押すと起動する
			IDataObject data = Clipboard.GetDataObject();
			if (data != null && data.GetDataPresent(System.Windows.Forms.DataFormats.Bitmap))
			{
				// A clipboard image has no file name, so SetImage receives null and the
				// search-path box is left empty.
				Bitmap bmp = (System.Drawing.Bitmap)data.GetData(System.Windows.Forms.DataFormats.Bitmap);
				((MyButton)sender).tabPage.SetImage(bmp, null);
			}
		}
		private void textBoxImageToSearch_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (mainWindow.IsBusy()) return;
			if (e.KeyCode == Keys.Enter)
			{
				// テキストボックスに画像ファイル名を与えてリターンキーを押した時
				string[] fnames = new string[1];
				fnames[0] = textBoxImageToSearch.Text;
				// A typed path takes the same route as a dropped one, as a one-element list.
				EntrySearchFiles(((MyTextBox)sender).tabPage, fnames);
			}
		}
		private void buttonCloseSearch_Click(object sender, EventArgs e)
		{
			if (mainWindow.IsBusy()) return;
			mainWindow.DeleteTab(((MyButton)sender).tabPage);
		}
		private void buttonRefImageToSearch_Click(object sender, EventArgs e)
		{
			if (mainWindow.IsBusy()) return;
			// ブラウズボタンが押された時
			// - ファイル選択ダイアログを開く。
			OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
			dlg.Title = "検索する画像を選択してください";
			dlg.RestoreDirectory = true;
			// With several files selected, EntryBitmap puts the first into this page if it has no
			// search data yet, and opens a new tab for each of the others.
			dlg.Multiselect = true;

			// - OKボタンが押されたら、ファイル名を検索対象に登録する。
			if (dlg.ShowDialog() == DialogResult.OK)
			{ EntrySearchFiles(((MyButton)sender).tabPage, dlg.FileNames); }
		}
		private void pictureBox_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (mainWindow.IsBusy()) return;
			// Any drag is accepted here, and DoDropFiles only acts on file lists.
			e.Effect = DragDropEffects.All;
		}
		private void pictureBox_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (mainWindow.IsBusy()) return;
			DoDropFiles(((MyPictureBox)sender).tabPage, e);
		}
		private void textBoxImageToSearch_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (mainWindow.IsBusy()) return;
			e.Effect = DragDropEffects.All;
		}
		private void textBoxImageToSearch_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (mainWindow.IsBusy()) return;
			DoDropFiles(((MyTextBox)sender).tabPage, e);
		}
		private void DoDropFiles(MyTabPage tabPage, System.Windows.Forms.DragEventArgs e)
		{
			// - ドロップされたファイル名を検索対象に登録する。
			if (e.Data.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop))
			{ EntrySearchFiles(tabPage, (string[])e.Data.GetData(System.Windows.Forms.DataFormats.FileDrop)); }
		}
		private void EntrySearchFiles(MyTabPage tabPage, string[] fnames)
		{
			// 文字列に指定する場合と他の場合（ドロップなど）もどちらも、ここを通る
			// UI の文字列処理は十分にチェックされていると仮定し、入力チェックなしにファイル名を登録する
			foreach (string fname in fnames)
			{
				// The case is ignored, so ".SUE" counts as a catalog too. A name with no extension
				// yields "" and takes the bitmap branch.
				if (Path.GetExtension(fname).ToLower() == ".sue")
				{
					// Susieカタログの場合は、そのSusieカタログからユーザに選択させ、その選択された画像を検索対象に加えます。
					using (SelectFilesFromSusieCatalog dlg = new SelectFilesFromSusieCatalog())
					{
						dlg.SetSusieCatalog(fname);
						dlg.ShowDialog();
						Bitmap bmp;
						string susiefname;
						// GetNextImage hands out the catalog entries one at a time until it
						// returns false. Each one is registered under the path built from the
						// catalog and the entry name.
						while (dlg.GetNextImage(out bmp, out susiefname))
						{
							EntryBitmap(tabPage, bmp, SusieCat.GetThumbFullPathName(fname, susiefname));
						}
					}
				}
				else
				{
					// Susieカタログでない場合
					try
					{
						// A missing or unreadable file makes the constructor throw, and the empty
						// catch skips that name without a message.
						Bitmap bmp = new Bitmap(fname);
						EntryBitmap(tabPage, bmp, fname);
					}
					catch (Exception)
					{
					}
				}
			}
		}
		private void EntryBitmap(MyTabPage tabPage, Bitmap bmp, string fname)
		{
			// A page without search data takes the image, and otherwise a new tab gets it. tabPage
			// is this page for every caller, because all of them pass the tabPage of one of this
			// page's own controls.
			if (!searchData.available)
				tabPage.SetImage(bmp, fname);
			else
			{
				MyTabPage newTabPage = mainWindow.AddNewTab();
				newTabPage.SetImage(bmp, fname);
			}
		}
		/// <summary>
		/// Applies the main window's current busy state to the paste, browse and close buttons and
		/// the two drop targets. The open button and the grid stay usable throughout.
		/// </summary>
		public void ManageButtonEnable()
		{
			if (mainWindow.IsBusy())
			{
				buttonPasteImage.Enabled = false;
				buttonRefImageToSearch.Enabled = false;
				buttonCloseSearch.Enabled = false;
				pictureBox.AllowDrop = false;
				textBoxImageToSearch.AllowDrop = false;
			}
			else
			{
				buttonPasteImage.Enabled = true;
				buttonRefImageToSearch.Enabled = true;
				buttonCloseSearch.Enabled = true;
				pictureBox.AllowDrop = true;
				textBoxImageToSearch.AllowDrop = true;
			}
		}
		private void gridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			// CellPaintingイベントハンドラ
			// RowHeaderの描画を自分で行う
			// （行番号を右詰めにして、見やすくする）
			if (e.ColumnIndex < 0 && e.RowIndex >= 0)
			{
				//背景を描画する
				e.Paint(e.ClipBounds, DataGridViewPaintParts.All);

				//行番号を描画する範囲を決定する
				System.Drawing.Rectangle indexRect = e.CellBounds;
				// This shrinks the rectangle by 2 pixels on every side, so right-aligned numbers
				// don't touch the border.
				indexRect.Inflate(-2, -2);

				//行番号を描画する
				TextRenderer.DrawText(e.Graphics,
					(e.RowIndex + 1).ToString(),
					e.CellStyle.Font,
					indexRect,
					e.CellStyle.ForeColor,
					TextFormatFlags.Right | TextFormatFlags.VerticalCenter);

				//描画が完了したことを知らせる
				e.Handled = true;
			}
		}
		/// <summary>
		/// Returns the path column of the current row, or null when there is no current cell.
		/// </summary>
		private string GetCurrentSelectedFname()
		{
			DataGridViewCell dgvCell = gridView.CurrentCell;
			if (dgvCell == null)
				return null;
			else
				return (string)gridView[GRID_PATH, dgvCell.RowIndex].Value;
		}
		/// <summary>
		/// Walks corrList from its head as many steps as the row index, so row 2 gives the third
		/// node. It returns null if the list is shorter than that.
		/// </summary>
		private CorrData GetCurrentSelectedCorrData()
		{
			// 現在の行に対応するCorrData を返します。
			DataGridViewCell dgvCell = gridView.CurrentCell;
			if (dgvCell == null)
				return null;
			int rowIndex = dgvCell.RowIndex;

			LinkedListNode<CorrData> node = corrList.First;
			for (int i = 0; i < rowIndex && node != null; node = node.Next, i++) ;
			if (node == null)
				return null;
			return node.Value;
		}
		private void OpenSelectedImage()
		{
			// 現在選択されている行に対応した画像を開きます。
			string fname = GetCurrentSelectedFname();
			if (fname == null)
				return;

			try
			{
				// With a viewer set in susiePath, the path goes to it. Otherwise the file itself
				// is started.
				if (mainWindow.susiePath != "")
				{ // Susie の起動
					// The path is quoted so that one with spaces reaches the viewer as one argument.
					System.Diagnostics.Process.Start(mainWindow.susiePath, "\"" + fname + "\"");
				}
				else
				{ // 関連付けられたプログラムでの起動
					System.Diagnostics.Process.Start(fname);
				}
			}
			catch (System.Exception)
			{
				// プログラムの起動に失敗した時は、個別に対策する

				// 現在の行に対応する CorrData を見つける
				CorrData corrData = GetCurrentSelectedCorrData();
				// The fallback needs the row's CorrData. Without one, the failure goes unreported.
				if (corrData == null)
					return;

				// For a plain file, one message says whether the file is missing, the configured
				// viewer is missing, or neither, and nothing more is tried.
				if (!corrData.isArchived)
				{ // corrData.fnameの実ファイルを開く起動方法をとっていた場合
					if (!File.Exists(fname))
					{
						mainWindow.DrawMessage("\"" + fname + "\"が存在しません。" + "\n");
						return;
					}
					if (mainWindow.susiePath != "")
					{
						if (!File.Exists(mainWindow.susiePath))
						{
							mainWindow.DrawMessage("画像ビューワに指定した\"" + mainWindow.susiePath + "\"が存在しません。" + "\n");
							return;
						}
					}
					mainWindow.DrawMessage("何らかの理由で\"" + fname + "\"を開けません。" + "\n");
					return;
				}

				//以下、アーカイブ内の画像ファイルを開こうとして失敗した場合

				mainWindow.DrawMessage("\"" + fname + "\"は、アーカイブ内ファイルです。開けないかもしれません。" + "\n");

				string pgname;
				string pgarg;
				// Susie 固定
				if (mainWindow.susiePath != "")
				{
					pgname = mainWindow.susiePath;
					// "\"{0}\"" is used with string.Format below, so the candidate path is passed as
					// the only argument, spaces and all.
					pgarg = "\"{0}\"";
				}
				// ファイルの関連付けから
				else
				{
					string ext = Path.GetExtension(fname);
					try
					{
						// If no program is found for the extension, the exception ends the attempt
						// with a message.
						IxbeLio.Misc.GetProgramFromExt(ext, out pgname, out pgarg);
					}
					catch (System.Exception)
					{
						mainWindow.DrawMessage("拡張子 " + ext + " に関連付けられているプログラムが解りません。" + "\n");
						return;
					}
				}

				// アーカイブの場合、CorrData.catalogFnameだけがファイル名で、
				// corrData.fnameはアーカイブ名＋アーカイブ内のファイル名となっているため、
				// catalogFnameの拡張子を ”.*” に変えてディレクトリ内ファイルをワイルドカードで指定してみて開けるか試してみる

				string dir = Path.GetDirectoryName(corrData.catalogFname);
				string title = Path.GetFileNameWithoutExtension(corrData.catalogFname) + ".*";
				try
				{
					// The outer catch ends the attempt without a message if the directory cannot
					// be listed.
					string[] fnames = Directory.GetFiles(dir, title);
					// アーカイブ = .lhaが存在すれば、その中身のファイルを開くのを試す
					foreach (string attempt in fnames)
					{
						// ".*" で　xxx.sue も出てくるので除く
						if (Path.GetExtension(attempt).ToLower() == ".sue")
							continue;

						// Each candidate becomes the archive path, a separator and the name inside
						// it, and a launch is tried for each one. Several can start if several
						// files match.
						string fnameCan = attempt + Path.DirectorySeparatorChar + corrData.thumbFname;
						try
						{
							// A launch failure, including a format error from a pgarg without a
							// valid {0} slot, is swallowed, and the next candidate is tried.
							System.Diagnostics.Process.Start(pgname, string.Format(pgarg, fnameCan));
						}
						catch (System.Exception)
						{
						}
					}
				}
				catch (System.Exception)
				{
				}
			}
		}
		/// <summary>
		/// searchData.SetImage runs first, so the thumbnail shown below is the one computed from
		/// this bitmap.
		/// </summary>
		private void SetImage(Bitmap bmp, string fname)
		{
			searchData.SetImage(bmp);
			pictureBox.Image = searchData.thumbnail;
			textBoxImageToSearch.Text = fname;
		}
		/// <summary>
		/// Rows, list and minCorr are reset together, so row n and node n still match afterwards.
		/// </summary>
		public void Clear()
		{
			gridView.Rows.Clear();
			minCorr = 0;
			corrList.Clear();

			this.Invalidate();
		}
		/// <summary>
		/// Inserts a match into corrList and the grid, which are kept sorted by corr, highest
		/// first, and capped at maxCandidate. Both are changed through Invoke, so this can be
		/// called off the UI thread.
		/// </summary>
		public void CheckImage(double corr, SusieCat susieCat, string catalogFname)
		{
			// A thumbnail that is already listed from the same catalog is ignored, which makes
			// repeated reports of one match harmless.
			foreach (CorrData data in corrList)
			{
				if (data.thumbFname == susieCat.fname && data.catalogFname == catalogFname)
					return;
			}

			// Example with maxCandidate 3 and corrs 0.9, 0.8, 0.7: a new 0.6 is below minCorr 0.7
			// and is dropped, while a new 0.75 first removes the 0.7 entry.
			if (corrList.Count >= mainWindow.maxCandidate)
			{
				if (corr < minCorr)
					return;
				// corrList changes on the UI thread together with its row, because the UI thread walks
				// it by row index (GetCurrentSelectedCorrData).
				mainWindow.Invoke(new MethodInvoker(() =>
				{
					// On the UI thread, the nested Invoke inside InvokeRemoveRow runs directly.
					// The row and the node are removed in the same step.
					InvokeRemoveRow(gridView, corrList.Count - 1);
					corrList.RemoveLast();
				}));
			}
			// Finds the first entry whose corr is not above the new one, so a tie goes in front of
			// the existing equal entry. For 0.9, 0.8 and a new 0.8, i is 1. If the loop runs to
			// the end, t is null and i equals Count.
			int i = 0;
			LinkedListNode<CorrData> t = corrList.First;
			for (; i < corrList.Count; i++)
			{
				if (corr >= t.Value.corr)
					break;
				t = t.Next;
			}
			string fname = SusieCat.GetThumbFullPathName(catalogFname, susieCat.fname);
			mainWindow.Invoke(new MethodInvoker(() =>
			{
				// Invoke waits for the delegate, so i and t still hold the values computed above
				// when the row and the node are inserted.
				InvokeInsertRow(gridView, i, susieCat.getBitmap(), Search.corr2string(corr), fname);
				CorrData newData = new CorrData();
				newData.corr = corr;
				newData.fname = fname;
				newData.catalogFname = catalogFname;
				newData.thumbFname = susieCat.fname;
				newData.isArchived = susieCat.isArchives();
				// The grid row goes in at index i, and the node goes in at the same position: at
				// the head, at the tail (where t is null), or before t.
				if (i == 0)
					corrList.AddFirst(newData);
				else if (i == corrList.Count)
					corrList.AddLast(newData);
				else
					corrList.AddBefore(t, newData);
			}));
			// The list is never empty here. After inserting 0.75 into 0.9, 0.8, minCorr becomes
			// 0.75.
			minCorr = corrList.Last.Value.corr;
		}
		/// <summary>
		/// Removes row N on the UI thread. N must be an existing row index.
		/// </summary>
		private void InvokeRemoveRow(DataGridView gridView, int N)
		{
			mainWindow.Invoke(new MethodInvoker(
				() =>
				{
				gridView.Rows.RemoveAt(N);
				}));
		}
		/// <summary>
		/// Inserts one empty row at N, which can be anything from 0 to the row count, then fills
		/// its three cells on the UI thread.
		/// </summary>
		private void InvokeInsertRow(DataGridView gridView,
			int N, Bitmap bmp, string corr, string fname)
		{
			mainWindow.Invoke(new MethodInvoker(
				() =>
				{
					gridView.Rows.Insert(N, 1);
					gridView[GRID_THUMB, N].Value = bmp;
					gridView[GRID_CORR, N].Value = corr;
					gridView[GRID_PATH, N].Value = fname;
				}));
		}
		//列番号
		private static int GRID_THUMB = 0;
		/// <summary>
		/// These column indices (0, 1, 2) must match the order in which the constructor adds the
		/// columns: the image column first, then the two text columns.
		/// </summary>
		private static int GRID_CORR = 1;
		private static int GRID_PATH = 2;
	}
}
