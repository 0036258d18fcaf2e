/*
 * Builds the main form and connects it to the background search. The constructor lays out the
 * controls one after another, each placed relative to a control already placed or to a
 * client-sized reference control, so the order of these blocks matters. Search tabs sit in the tab
 * control ahead of a settings page that is always kept last. The Search and Continue buttons
 * prepare the shared Search instance and start a BackgroundWorker whose DoWork is that instance's
 * Run method. Progress goes to the bar, completion writes a message, and every search tab
 * refreshes its buttons when a run starts and when it ends.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace findImage
{
	/// <summary>
	/// メインウインドウ。検索タブ（MyTabPage）を並べ、最後のタブは設定ページにする。
	/// Search は Controls[0 .. Count-2] を MyTabPage として扱うので、設定ページは常に最後に置く。
	/// </summary>
	[System.ComponentModel.DesignerCategory("")]
	public class MainWindow : Form
	{
		/// <summary>
		/// The settings page's numeric control starts from this value and writes back into it on
		/// every change, so it stays within 1..10000 unless code assigns the field directly.
		/// </summary>
		public int maxCandidate = 100;	// 各タブが保持する候補数（検索スレッドから読まれる）
		/// <summary>
		/// Read from the text box on each access, so an edit on the settings page applies to the
		/// next use without any event.
		/// </summary>
		public string susiePath { get { return textBoxSusiePath.Text; } }	// 画像ビューワ（"" なら関連付けで開く）

		IxbeLio.MFLabel labelSearchFolder = new IxbeLio.MFLabel();
		IxbeLio.MFTextBox textBoxSearchFolder = new IxbeLio.MFTextBox();
		IxbeLio.MFButton buttonRefSearchFolder = new IxbeLio.MFButton();
		IxbeLio.MFButton buttonSearch = new IxbeLio.MFButton();
		IxbeLio.MFButton buttonStop = new IxbeLio.MFButton();
		IxbeLio.MFButton buttonContinue = new IxbeLio.MFButton();
		IxbeLio.MFLabel labelSearchingDir = new IxbeLio.MFLabel();
		ProgressBar progressBar = new ProgressBar();
		IxbeLio.MFTabControl tabControl = new IxbeLio.MFTabControl();
		IxbeLio.MFRichTextBox richTextBoxMessage = new IxbeLio.MFRichTextBox();
		IxbeLio.MFTabPage settingPage = new IxbeLio.MFTabPage();
		IxbeLio.MFLabel labelSusiePath = new IxbeLio.MFLabel();
		IxbeLio.MFTextBox textBoxSusiePath = new IxbeLio.MFTextBox();
		IxbeLio.MFLabel labelMaxCandidate = new IxbeLio.MFLabel();
		NumericUpDown numericUpDownMaxCandidate = new NumericUpDown();
		BackgroundWorker backgroundWorker = new BackgroundWorker();

		/// <summary>
		/// MyTabPage と同じく、配置済みのコントロールを基準に順に配置する。
		/// </summary>
		public MainWindow()
		{
			Text = "findImage";
			ClientSize = new Size(800, 700);
			// フォームの Location/Size は枠を含むので、クライアント領域を表す基準を使う
			Control client = new Control();
			// The reference control is never added to the form; at the default location (0, 0) it
			// supplies the edges that the In placements and widths measure against. Its size is
			// taken once, so later resizes reach the controls only through the anchors the
			// placement calls assign.
			client.Size = ClientSize;

			labelSearchFolder.Text = "検索フォルダ";
			labelSearchFolder.Size = new Size(65, 12);
			labelSearchFolder.mf.SetLocation(client, IxbeLio.HorizontalLocation.LeftIn, IxbeLio.VerticalLocation.TopIn);
			this.Controls.Add(labelSearchFolder);

			buttonContinue.Text = "続きを検索";
			buttonContinue.Size = new Size(75, 23);
			// The top row is built from the right: Continue is pinned to the right edge below the
			// label, and Stop, Search and Browse each go left of the previous button, so the
			// folder box can then stretch up to Browse.
			buttonContinue.mf.SetLocation(client, IxbeLio.HorizontalLocation.RightIn, labelSearchFolder, IxbeLio.VerticalLocation.BottomOf);
			buttonContinue.Click += new System.EventHandler(this.buttonContinue_Click);
			this.Controls.Add(buttonContinue);

			buttonStop.Text = "中止";
			buttonStop.Size = new Size(75, 23);
			buttonStop.mf.SetLocation(buttonContinue, IxbeLio.HorizontalLocation.LeftOf, IxbeLio.VerticalLocation.TopSame);
			buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
			this.Controls.Add(buttonStop);

			buttonSearch.Text = "検索";
			buttonSearch.Size = new Size(75, 23);
			buttonSearch.mf.SetLocation(buttonStop, IxbeLio.HorizontalLocation.LeftOf, IxbeLio.VerticalLocation.TopSame);
			buttonSearch.Click += new System.EventHandler(this.buttonSearch_Click);
			this.Controls.Add(buttonSearch);

			buttonRefSearchFolder.Text = "参照…";
			buttonRefSearchFolder.Size = new Size(75, 23);
			buttonRefSearchFolder.mf.SetLocation(buttonSearch, IxbeLio.HorizontalLocation.LeftOf, IxbeLio.VerticalLocation.TopSame);
			buttonRefSearchFolder.Click += new System.EventHandler(this.buttonRefSearchFolder_Click);
			this.Controls.Add(buttonRefSearchFolder);

			// Centred vertically on the button row and stretched from the client's left inner edge
			// to the left side of the Browse button.
			textBoxSearchFolder.mf.SetLocation(labelSearchFolder, IxbeLio.HorizontalLocation.LeftSame, buttonRefSearchFolder, IxbeLio.VerticalLocation.CenterOf);
			textBoxSearchFolder.mf.SetWidth(client, IxbeLio.HorizontalLocation.LeftIn, buttonRefSearchFolder, IxbeLio.HorizontalLocation.LeftOf);
			this.Controls.Add(textBoxSearchFolder);

			progressBar.Size = new Size(200, 12);
			// ProgressBar is a plain WinForms control, so an MFExtention is built around it to
			// apply the same placement; NumericUpDown below is handled the same way.
			new IxbeLio.MFExtention(progressBar).SetLocation(client, IxbeLio.HorizontalLocation.RightIn, buttonContinue, IxbeLio.VerticalLocation.BottomOf);
			this.Controls.Add(progressBar);

			labelSearchingDir.Size = new Size(65, 12);
			labelSearchingDir.mf.SetLocation(labelSearchFolder, IxbeLio.HorizontalLocation.LeftSame, progressBar, IxbeLio.VerticalLocation.TopSame);
			// The folder label shares the progress bar's row and fills the space left of it;
			// SetSearchingDir writes into it.
			labelSearchingDir.mf.SetWidth(client, IxbeLio.HorizontalLocation.LeftIn, progressBar, IxbeLio.HorizontalLocation.LeftOf);
			this.Controls.Add(labelSearchingDir);

			richTextBoxMessage.ReadOnly = true;
			richTextBoxMessage.Size = new Size(100, 80);
			// The message box is placed at the bottom before the tab control, because the tab
			// control's height is measured up to this box's top.
			richTextBoxMessage.mf.SetLocation(client, IxbeLio.HorizontalLocation.LeftIn, IxbeLio.VerticalLocation.BottomIn);
			richTextBoxMessage.mf.SetWidth(client, IxbeLio.HorizontalLocation.LeftIn, client, IxbeLio.HorizontalLocation.RightIn);
			this.Controls.Add(richTextBoxMessage);

			tabControl.mf.SetLocation(client, IxbeLio.HorizontalLocation.LeftIn, progressBar, IxbeLio.VerticalLocation.BottomOf);
			tabControl.mf.SetWidth(client, IxbeLio.HorizontalLocation.LeftIn, client, IxbeLio.HorizontalLocation.RightIn);
			// Height runs from below the progress bar to above the message box, so both must
			// already be placed.
			tabControl.mf.SetHeight(progressBar, IxbeLio.VerticalLocation.BottomOf, richTextBoxMessage, IxbeLio.VerticalLocation.TopOf);
			this.Controls.Add(tabControl);

			// 設定ページ
			settingPage.Text = "設定";
			labelSusiePath.Text = "画像ビューワ";
			labelSusiePath.Size = new Size(65, 12);
			// Settings controls are measured from the page itself instead of the form's client
			// area.
			labelSusiePath.mf.SetLocation(settingPage, IxbeLio.HorizontalLocation.LeftIn, IxbeLio.VerticalLocation.TopIn);
			settingPage.Controls.Add(labelSusiePath);

			textBoxSusiePath.Width = 400;
			textBoxSusiePath.mf.SetLocation(labelSusiePath, IxbeLio.HorizontalLocation.LeftSame, IxbeLio.VerticalLocation.BottomOf);
			settingPage.Controls.Add(textBoxSusiePath);

			labelMaxCandidate.Text = "候補数";
			labelMaxCandidate.Size = new Size(65, 12);
			labelMaxCandidate.mf.SetLocation(textBoxSusiePath, IxbeLio.HorizontalLocation.LeftSame, IxbeLio.VerticalLocation.BottomOf);
			settingPage.Controls.Add(labelMaxCandidate);

			numericUpDownMaxCandidate.Minimum = 1;
			numericUpDownMaxCandidate.Maximum = 10000;
			// Value is set after Minimum and Maximum so it is held to 1..10000; the change handler
			// is attached only afterwards, so this first assignment does not go through it.
			numericUpDownMaxCandidate.Value = maxCandidate;
			new IxbeLio.MFExtention(numericUpDownMaxCandidate).SetLocation(labelMaxCandidate, IxbeLio.HorizontalLocation.LeftSame, IxbeLio.VerticalLocation.BottomOf);
			numericUpDownMaxCandidate.ValueChanged += new System.EventHandler(this.numericUpDownMaxCandidate_ValueChanged);
			settingPage.Controls.Add(numericUpDownMaxCandidate);
			// The settings page is added before any search tab, so every insert at Count - 1 in
			// AddNewTab lands in front of it.
			tabControl.TabPages.Add(settingPage);

			backgroundWorker.WorkerReportsProgress = true;
			backgroundWorker.WorkerSupportsCancellation = true;
			// Run belongs to the single Search instance and runs on the worker thread; the button
			// handlers below prepare that instance with Clear and Init before each RunWorkerAsync.
			backgroundWorker.DoWork += new DoWorkEventHandler(Search.GetInstance().Run);
			backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
			backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);

			// With only the settings page present, Count - 1 is 0, so the first search tab goes to
			// index 0 and is selected.
			AddNewTab();
		}
		/// <summary>
		/// 新しい検索タブを設定ページの前に挿入し、選択して返す。
		/// </summary>
		public MyTabPage AddNewTab()
		{
			MyTabPage tabPage = new MyTabPage(this);
			// Example: with [tab A, settings] Count is 2, so the new tab goes in at 1, giving [tab
			// A, new tab, settings].
			tabControl.TabPages.Insert(tabControl.TabPages.Count - 1, tabPage);
			tabControl.SelectedTab = tabPage;
			return tabPage;
		}
		/// <summary>
		/// 検索タブを閉じる。検索タブが無くなるときは空のタブを一つ作る。
		/// 表示中のタブを消すと何も表示されなくなるので、先に前（無ければ後）のタブを選択してから消す。
		/// </summary>
		public void DeleteTab(MyTabPage tabPage)
		{
			int index = tabControl.TabPages.IndexOf(tabPage);
			// Count 2 means this is the only search tab: a fresh empty tab is inserted and
			// selected before the removal, so one search tab always remains. Otherwise the left
			// neighbour is selected, or index 1 when the first tab closes; with [A, B, C,
			// settings], closing A selects B, which then moves to index 0.
			if (tabControl.TabPages.Count == 2)
				AddNewTab();
			else
				tabControl.SelectedIndex = index > 0 ? index - 1 : index + 1;
			tabControl.TabPages.Remove(tabPage);
		}
		public bool IsBusy()
		{
			return backgroundWorker.IsBusy;
		}
		public void DrawMessage(string message)
		{
			// No newline is added; callers end their text with one.
			richTextBoxMessage.AppendText(message);
		}
		public void SetSearchingDir(string dir)
		{
			labelSearchingDir.Text = dir;
		}
		private void buttonRefSearchFolder_Click(object sender, EventArgs e)
		{
			// The browse, search and continue handlers all do nothing while the worker is busy.
			if (IsBusy()) return;
			using (FolderBrowserDialog dlg = new FolderBrowserDialog())
			{
				// The dialog opens at the current folder text; on cancel the text box keeps its
				// value.
				dlg.SelectedPath = textBoxSearchFolder.Text;
				if (dlg.ShowDialog() == DialogResult.OK)
					textBoxSearchFolder.Text = dlg.SelectedPath;
			}
		}
		private void buttonSearch_Click(object sender, EventArgs e)
		{
			if (IsBusy()) return;
			// 新しい検索：前回の結果を消してから、指定フォルダを検索する
			Search.GetInstance().Clear();
			// The folder text is handed over as typed; nothing here checks whether it is empty or
			// exists.
			Search.GetInstance().Init(this, tabControl, textBoxSearchFolder.Text);
			StartSearch();
		}
		/// <summary>
		/// CancelAsync only raises the worker's cancellation request; the run ends when Run acts on
		/// it, and the completion handler then reports a stopped search.
		/// </summary>
		private void buttonStop_Click(object sender, EventArgs e)
		{
			// 検索し終えていないフォルダは Search のキューに残る
			backgroundWorker.CancelAsync();
		}
		private void buttonContinue_Click(object sender, EventArgs e)
		{
			if (IsBusy()) return;
			// 続きを検索：キューに残ったフォルダから検索を再開する
			Search.GetInstance().Init(this, tabControl);
			StartSearch();
		}
		private void StartSearch()
		{
			// RunWorkerAsync comes first so that IsBusy is already true when the tabs recompute
			// which inputs are enabled.
			backgroundWorker.RunWorkerAsync();
			ManageButtonEnable();
		}
		private void ManageButtonEnable()
		{
			// Stops one short of the end: the last page is the settings page, which is not a
			// MyTabPage and would fail the cast.
			for (int i = 0; i < tabControl.TabPages.Count - 1; i++)
				((MyTabPage)tabControl.TabPages[i]).ManageButtonEnable();
		}
		private void numericUpDownMaxCandidate_ValueChanged(object sender, EventArgs e)
		{
			maxCandidate = (int)numericUpDownMaxCandidate.Value;
		}
		private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// The bar keeps its default 0..100 range, so Run must report percentages inside it.
			progressBar.Value = e.ProgressPercentage;
		}
		private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Cancelled)
				DrawMessage("検索を中止しました。\n");
			else
				DrawMessage("検索が終了しました。\n");
			// The worker is no longer busy here, so the tabs turn their inputs back on.
			ManageButtonEnable();
		}
	}
}
