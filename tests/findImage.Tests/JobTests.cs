/*
 * Runs the whole program the way a user does, through the Ui helpers. Each test opens a real
 * MainWindow and writes its own bitmaps and catalogs to a fresh temporary folder. It then types
 * paths, drops files, pastes, picks from the catalog dialog, searches, stops, opens results and
 * closes tabs. Searches run on the window's background worker, so the tests pump messages until
 * IsBusy turns false before asserting. Results are read back from a tab's grid, whose third column
 * holds each result's path and whose second holds its similarity text.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using static findImage.Tests.Ui;

namespace findImage.Tests
{
	public class JobTests
	{
		[Fact]
		public void StartOpensOneEmptySearchTabAndTheSettingsPageLast()
		{
			using (MainWindow window = Open())
			{
				TabControl tabs = Find<TabControl>(window);
				// One search tab plus the settings page.
				Assert.Equal(2, tabs.TabPages.Count);
				MyTabPage tab = Assert.IsType<MyTabPage>(tabs.TabPages[0]);
				Assert.Same(tab, tabs.SelectedTab);
				// A fresh tab has no search image yet.
				Assert.False(tab.searchData.available);
				Assert.Equal("設定", tabs.TabPages[1].Text);
			}
		}

		[Fact]
		public void SearchImageGivenByPathFillsTheTabAndLaterImagesOpenNewTabs()
		{
			string dir = NewDir();
			string first = Save(Picture(120, 90), Path.Combine(dir, "first.bmp"));
			string second = Save(Picture(50, 100), Path.Combine(dir, "second.bmp"));
			string third = Save(Picture(30, 30), Path.Combine(dir, "third.bmp"));
			using (MainWindow window = Open())
			{
				MyTabPage tab = Tabs(window)[0];
				Enter(tab, first);
				Assert.True(tab.searchData.available);
				// 120×90 is fitted so its longer side is 96: 96×72.
				Assert.Equal(new Size(96, 72), Find<MyPictureBox>(tab).Image.Size);

				DataObject files = new DataObject(DataFormats.FileDrop, new[] { second, third });
				// Both dropped files go into new tabs because this tab already holds an image; the
				// last tab opened ends up selected.
				Raise(Find<MyPictureBox>(tab), "DragDrop", new DragEventArgs(files, 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
				List<MyTabPage> tabs = Tabs(window);
				Assert.Equal(new[] { first, second, third }, tabs.Select(t => Find<MyTextBox>(t).Text));
				Assert.Same(tabs[2], Find<TabControl>(window).SelectedTab);
				// 50×100 fits to 48×96, the longer side again becoming 96.
				Assert.Equal(new Size(48, 96), Find<MyPictureBox>(tabs[1]).Image.Size);

				Image shown = Find<MyPictureBox>(tabs[2]).Image;
				// A missing file and a text file named .bmp are both turned down: no tab is added
				// and the tab keeps the very same Image object.
				Enter(tabs[2], Path.Combine(dir, "missing.bmp"));
				File.WriteAllText(Path.Combine(dir, "text.bmp"), "no image");
				Enter(tabs[2], Path.Combine(dir, "text.bmp"));
				Assert.Equal(3, Tabs(window).Count);
				Assert.Same(shown, Find<MyPictureBox>(tabs[2]).Image);
			}
		}

		[Fact]
		public void PasteTakesTheClipboardBitmapAsSearchImage()
		{
			using (MainWindow window = Open())
			{
				MyTabPage tab = Tabs(window)[0];
				// With nothing on the clipboard the button does nothing.
				Clipboard.Clear();
				Click(Find<MyButton>(tab, "クリップボード内の画像を貼り付け"));
				Assert.False(tab.searchData.available);
				Clipboard.SetImage(Picture(64, 32));
				Click(Find<MyButton>(tab, "クリップボード内の画像を貼り付け"));
				// Mono's X11 clipboard hands back no bitmap; there the tab must stay as it was.
				bool carried = Clipboard.GetDataObject().GetDataPresent(DataFormats.Bitmap);
				Assert.Equal(carried, tab.searchData.available);
				// 64×32 is enlarged so its longer side is 96, giving 96×48.
				if (carried)
					Assert.Equal(new Size(96, 48), Find<MyPictureBox>(tab).Image.Size);
			}
		}

		[Fact]
		public void CatalogPickerListsSortsSelectsAndHandsOnTheChosenThumbnails()
		{
			string dir = NewDir();
			// The names are out of order so that keeping catalog order and sorting give different
			// lists.
			string catalog = Catalog(Path.Combine(dir, "_THUMBNL.SUE"),
				new[] { "b.jpg", "d.jpg", "a.jpg", "e.jpg", "c.jpg" }.Select(n => Record(n, Picture(48, 36))).ToArray());
			using (MainWindow window = Open())
			{
				List<string> listed = null, sorted = null;
				System.Action<SelectFilesFromSusieCatalog> onDialog = dlg =>
				{
					FlowLayoutPanel panel = Find<FlowLayoutPanel>(dlg);
					// The first radio keeps catalog order; the second sorts by file name
					// descending, giving e, d, c, b, a.
					Find<RadioButton>(dlg, "並び替えない").Checked = true;
					listed = panel.Controls.OfType<Thumbnail>().Select(t => t.thumb_fname).ToList();
					Find<RadioButton>(dlg, "ファイル名(降順)").Checked = true;
					List<Thumbnail> thumbs = panel.Controls.OfType<Thumbnail>().ToList();
					sorted = thumbs.Select(t => t.thumb_fname).ToList();
					// The expected selection is e, c, b, a: the second plain click leaves only e,
					// the call with the first flag set adds c, and the call with the second flag
					// adds b and a, the thumbnails from c to a.
					Click(thumbs[1]);
					Click(thumbs[0]);
					dlg.Thumbnail_Click(thumbs[2], true, false);
					dlg.Thumbnail_Click(thumbs[4], false, true);
					Click(Find<Button>(dlg, "OK"));
				};
				// The picker is modal: a timer in its message loop acts as the user.
				Timer timer = new Timer { Interval = 50 };
				timer.Tick += (s, e) =>
				{
					SelectFilesFromSusieCatalog dlg = Application.OpenForms.OfType<SelectFilesFromSusieCatalog>().FirstOrDefault();
					if (dlg == null) return;
					// Stopped before acting, so each timer start handles exactly one dialog.
					timer.Stop();
					onDialog(dlg);
				};
				timer.Start();
				// Entering a catalog path opens the picker modally; this call returns only after
				// the timer has pressed OK.
				Enter(Tabs(window)[0], catalog);

				Assert.Equal(new[] { "b.jpg", "d.jpg", "a.jpg", "e.jpg", "c.jpg" }, listed);
				Assert.Equal(new[] { "e.jpg", "d.jpg", "c.jpg", "b.jpg", "a.jpg" }, sorted);
				// The tab that received the catalog takes the first chosen file and each other
				// file opens a new tab; paths are joined to the catalog's own folder because a
				// _THUMBNL.SUE catalog names files beside itself.
				Assert.Equal(new[] { "e.jpg", "c.jpg", "b.jpg", "a.jpg" }.Select(n => Path.Combine(dir, n)),
					Tabs(window).Select(t => Find<MyTextBox>(t).Text));

				onDialog = dlg => Click(Find<Button>(dlg, "Cancel"));
				timer.Start();
				MyTabPage last = Tabs(window)[3];
				Image shown = Find<MyPictureBox>(last).Image;
				Enter(last, catalog);
				Assert.Equal(4, Tabs(window).Count);
				// Cancel adds no tab and leaves the image as it was.
				Assert.Same(shown, Find<MyPictureBox>(last).Image);
			}
		}

		[Fact]
		public void SearchListsEachTabsBestMatchesUpToMaxCandidate()
		{
			string root = NewDir();
			string sub = Path.Combine(root, "sub");
			// The catalog holds a duplicate same.jpg, a 16-bit copy, an inverted picture and
			// pictures of other shapes, so the ranking has near misses to leave out.
			Catalog(Path.Combine(sub, "_THUMBNL.SUE"),
				Record("other.jpg", Picture(96, 72, true)),
				Record("same.jpg", Picture(96, 72)),
				Record("small.jpg", Picture(64, 48), 16),
				Record("same.jpg", Picture(96, 72)),
				Record("square.jpg", Picture(80, 80)),
				Record("unrelated.jpg", Picture(70, 70)));
			// A catalog with any other name stands for an archive; its entries resolve under
			// sub/set/.
			Catalog(Path.Combine(sub, "set.sue"), Record("inset.jpg", Picture(48, 48, true)));
			using (MainWindow window = Open())
			{
				// Set through the control, so maxCandidate becomes 2 via the change handler.
				Find<NumericUpDown>(window).Value = 2;
				Enter(Tabs(window)[0], Save(Picture(96, 72), Path.Combine(root, "wide.bmp")));
				// Entering a second image into a tab that already has one opens a new tab, so two
				// tabs each search with their own image.
				Enter(Tabs(window)[0], Save(Picture(96, 96), Path.Combine(root, "square.bmp")));
				Search(window, root);

				List<MyTabPage> tabs = Tabs(window);
				// Each tab keeps only its two best, and the duplicate same.jpg is listed once.
				Assert.Equal(new[] { Path.Combine(sub, "same.jpg"), Path.Combine(sub, "small.jpg") }, Paths(tabs[0]));
				Assert.Equal(new[] { Path.Combine(sub, "square.jpg"), Path.Combine(sub, "set", "inset.jpg") }, Paths(tabs[1]));
				DataGridView grid = Find<MyDataGridView>(tabs[0]);
				Assert.Equal("100%", grid[1, 0].Value);
				int second = int.Parse(((string)grid[1, 1].Value).TrimEnd('%'));
				// The 16-bit copy has lost its low bits, so it scores high but below 100%.
				Assert.InRange(second, 80, 99);
				// Column 0 shows the catalog thumbnail at its own 64×48 size.
				Assert.Equal(new Size(64, 48), ((Bitmap)grid[0, 1].Value).Size);
				Assert.Equal(100, Find<ProgressBar>(window).Value);
				Assert.Contains("検索が終了しました", Message(window));
			}
		}

		[Fact]
		public void StoppedSearchContinuesWithTheFoldersNotYetSearched()
		{
			string root = NewDir();
			string a = Path.Combine(root, "a"), b = Path.Combine(a, "b");
			Catalog(Path.Combine(a, "_THUMBNL.SUE"), Record("a1.jpg", Picture(48, 48)));
			Catalog(Path.Combine(b, "_THUMBNL.SUE"), Record("b1.jpg", Picture(48, 48)), Record("b2.jpg", Picture(48, 48, true)));
			using (MainWindow window = Open())
			{
				MyTabPage tab = Tabs(window)[0];
				Enter(tab, Save(Picture(48, 48), Path.Combine(root, "pic.bmp")));
				// Stops while the first thumbnail of the second folder is being listed.
				Find<MyDataGridView>(tab).RowsAdded += (s, e) =>
				{
					if (((DataGridView)s).Rows.Count == 2) Click(Find<Button>(window, "中止"));
				};
				Search(window, root);
				Assert.Equal(2, Paths(tab).Count);
				Assert.Contains("検索を中止しました", Message(window));

				Search(window, root, "続きを検索");
				// Folder b was left half done, so continuing searches it again: b1 is not listed
				// twice, and b2, the inverted picture, ranks last.
				Assert.Equal(new[] { Path.Combine(b, "b1.jpg"), Path.Combine(a, "a1.jpg"), Path.Combine(b, "b2.jpg") }, Paths(tab));
				Assert.Contains("検索が終了しました", Message(window));
			}
		}

		[Fact]
		public void OpenStartsTheViewerWithTheResultOrSaysWhatIsMissing()
		{
			// The folder name has a space, so a path split into several arguments would show as
			// several bracket pairs in the viewer's output.
			string dir = NewDir(), root = Path.Combine(dir, "my pictures");
			Catalog(Path.Combine(root, "_THUMBNL.SUE"), Record("pic.bmp", Picture(48, 48)));
			Catalog(Path.Combine(root, "deep", "set.sue"), Record("a2.bmp", Picture(48, 48, true)));
			File.WriteAllText(Path.Combine(root, "deep", "set.zip"), "");
			string result = Save(Picture(48, 48), Path.Combine(root, "pic.bmp"));
			string viewer = Path.Combine(dir, "viewer.sh"), output = Path.Combine(dir, "opened.txt");
			// The script writes its bracketed arguments to a temporary file and then renames it,
			// so the output file only appears once it is complete and Pump can wait for it.
			File.WriteAllText(viewer, "#!/bin/sh\nprintf '[%s]' \"$@\" > " + output + ".tmp\nmv " + output + ".tmp " + output + "\n");
			System.Diagnostics.Process.Start("chmod", "+x " + viewer).WaitForExit();
			using (MainWindow window = Open())
			{
				MyTabPage tab = Tabs(window)[0];
				Enter(tab, result);
				Search(window, root);
				DataGridView grid = Find<MyDataGridView>(tab);
				TextBox viewerPath = Find<TextBox>(Find<TabControl>(window).TabPages[1]);

				// The viewer gets the real path of the result, inside an archive's folder for an archive catalog.
				viewerPath.Text = viewer;
				string[] received = { result, Path.Combine(root, "deep", "set", "a2.bmp") };
				// Row 1 is the archive entry, which the viewer receives as deep/set/a2.bmp; row 0
				// is the plain file.
				for (int row = 1; row >= 0; row--)
				{
					grid.CurrentCell = grid[2, row];
					Click(Find<MyButton>(tab, "開く"));
					Pump(() => File.Exists(output));
					Assert.Equal("[" + received[row] + "]", File.ReadAllText(output));
					File.Delete(output);
				}

				viewerPath.Text = Path.Combine(root, "noviewer");
				Click(Find<MyButton>(tab, "開く"));
				Assert.Contains("画像ビューワに指定した\"" + viewerPath.Text + "\"が存在しません。", Message(window));

				// With an empty viewer path no missing-viewer message appears.
				viewerPath.Text = "";
				Click(Find<MyButton>(tab, "開く"));
				Assert.DoesNotContain("画像ビューワに指定した\"\"", Message(window));

				// Without a viewer, an archive's result goes to the program that the registry names for
				// its extension, tried on each file beside the catalog (Mono keeps ClassesRoot in dir).
				System.Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", dir);
				string fileExts = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.bmp";
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(fileExts))
					key.SetValue("Application", "viewer.sh");
				using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"Applications\viewer.sh\shell\open\command"))
					key.SetValue("", viewer + " \"%1\"");
				grid.CurrentCell = grid[2, 1];
				Click(Find<MyButton>(tab, "開く"));
				// The key is removed right after the click, before the viewer has written
				// anything, so the program must read it during the click itself.
				Registry.CurrentUser.DeleteSubKeyTree(fileExts);
				Pump(() => File.Exists(output));
				// The archive entry is opened as a path inside set.zip, the file beside set.sue.
				Assert.Equal("[" + Path.Combine(root, "deep", "set.zip", "a2.bmp") + "]", File.ReadAllText(output));
				grid.CurrentCell = grid[2, 0];

				// Row 0 is selected again; with its file gone the button reports the missing path.
				File.Delete(result);
				Click(Find<MyButton>(tab, "開く"));
				Assert.Contains("\"" + result + "\"が存在しません。", Message(window));
			}
		}

		[Fact]
		public void CloseRemovesTheTabAndTheLastOneIsReplacedByAnEmptyTab()
		{
			string dir = NewDir();
			string first = Save(Picture(40, 40), Path.Combine(dir, "1.bmp"));
			using (MainWindow window = Open())
			{
				Enter(Tabs(window)[0], first);
				Enter(Tabs(window)[0], Save(Picture(40, 40), Path.Combine(dir, "2.bmp")));
				MyTabPage kept = Tabs(window)[0];
				// Closing the second tab selects its left neighbour, so the kept tab becomes
				// visible.
				Click(Find<MyButton>(Tabs(window)[1], "x"));
				Assert.Equal(new[] { kept }, Tabs(window));
				Assert.True(kept.Visible);

				Click(Find<MyButton>(kept, "x"));
				List<MyTabPage> tabs = Tabs(window);
				Assert.Single(tabs);
				// Closing the only search tab leaves a new empty tab in its place, still ahead of
				// the settings page.
				Assert.NotSame(kept, tabs[0]);
				Assert.False(tabs[0].searchData.available);
				Assert.True(tabs[0].Visible);
				Assert.Equal("設定", Find<TabControl>(window).TabPages[1].Text);
			}
		}

		[Fact]
		public void InputsAreOffWhileASearchRuns()
		{
			string root = NewDir();
			Catalog(Path.Combine(root, "sub", "_THUMBNL.SUE"), Record("a.jpg", Picture(48, 48)));
			using (MainWindow window = Open())
			{
				MyTabPage tab = Tabs(window)[0];
				Enter(tab, Save(Picture(48, 48), Path.Combine(root, "pic.bmp")));
				Control[] inputs = { Find<MyButton>(tab, "クリップボード内の画像を貼り付け"), Find<MyButton>(tab, "参照…"), Find<MyButton>(tab, "x") };
				Control[] targets = { Find<MyPictureBox>(tab), Find<MyTextBox>(tab) };

				// The first MFTextBox in traversal order is the folder box, which is added to the
				// form before the tab control.
				Find<IxbeLio.MFTextBox>(window).Text = root;
				Click(Find<Button>(window, "検索"));
				// Checked straight after the click: the worker counts as busy until messages are
				// pumped.
				Assert.True(window.IsBusy());
				Assert.All(inputs, c => Assert.False(c.Enabled));
				Assert.All(targets, c => Assert.False(c.AllowDrop));
				DragEventArgs drag = new DragEventArgs(new DataObject(), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
				Raise(targets[0], "DragEnter", drag);
				Assert.Equal(DragDropEffects.None, drag.Effect);
				// The close button is ignored while busy, and the extra Search and Continue clicks
				// below start nothing.
				Click(Find<MyButton>(tab, "x"));
				Assert.Equal(new[] { tab }, Tabs(window));
				Click(Find<Button>(window, "検索"));
				Click(Find<Button>(window, "続きを検索"));

				Pump(() => !window.IsBusy());
				// A single result shows that only the first search ran.
				Assert.Single(Paths(tab));
				Assert.All(inputs, c => Assert.True(c.Enabled));
				Assert.All(targets, c => Assert.True(c.AllowDrop));
			}
		}
	}
}
