/*
 * Opens the real main window, drives its controls by calling their protected event methods, pumps
 * messages until a condition holds, and builds test bitmaps and catalog files. The assembly
 * attribute makes the tests run one at a time, since they share the clipboard, the registry and
 * the single Search instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using findImage;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace findImage.Tests
{
	/// <summary>
	/// Drives the real windows the way a user does, and makes the images and catalogs the tests
	/// search.
	/// </summary>
	static class Ui
	{
		public static MainWindow Open()
		{
			// Application.Run installs this context; BackgroundWorker reports back through it.
			SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
			MainWindow window = new MainWindow();
			window.Show();
			// Lets the shown window handle its pending messages before a test uses it.
			Application.DoEvents();
			return window;
		}

		public static void Pump(Func<bool> done)
		{
			// A wait that never ends fails the test after 30 seconds instead of hanging it.
			DateTime limit = DateTime.Now.AddSeconds(30);
			while (!done())
			{
				Assert.True(DateTime.Now < limit, "timed out");
				Application.DoEvents();
				Thread.Sleep(5);
			}
			// One more pass after the condition holds handles messages queued during the last
			// check.
			Application.DoEvents();
		}

		/// <summary>Raises a control's event through its protected On... method.</summary>
		public static void Raise(Control control, string name, EventArgs e)
		{
			// The method is looked up with the exact EventArgs type passed in, so a KeyEventArgs
			// finds OnKeyDown. Calling it directly skips input handling, so a disabled control
			// still raises its event; the busy test therefore relies on the handlers' own checks.
			control.GetType().GetMethod("On" + name, BindingFlags.NonPublic | BindingFlags.Instance,
				null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
		}

		public static void Click(Control control)
		{
			Raise(control, "Click", EventArgs.Empty);
		}

		public static IEnumerable<Control> All(Control parent)
		{
			// Parents come before their children, depth first; Find's index counts in this order,
			// and tab pages are reached through the tab control.
			foreach (Control c in parent.Controls)
			{
				yield return c;
				foreach (Control d in All(c))
					yield return d;
			}
		}

		public static T Find<T>(Control parent, string text = null, int index = 0) where T : Control
		{
			// Text must match exactly; ElementAt throws when there are fewer matches than the
			// index needs.
			return All(parent).OfType<T>().Where(c => text == null || c.Text == text).ElementAt(index);
		}

		public static List<MyTabPage> Tabs(MainWindow window)
		{
			// The settings page is not a MyTabPage and is left out.
			return Find<TabControl>(window).TabPages.OfType<MyTabPage>().ToList();
		}

		/// <summary>Types a path into the tab's search-image box and presses Enter.</summary>
		public static void Enter(MyTabPage tab, string path)
		{
			MyTextBox box = Find<MyTextBox>(tab);
			box.Text = path;
			// Only KeyDown is raised, with Enter as the key.
			Raise(box, "KeyDown", new KeyEventArgs(Keys.Enter));
		}

		public static void Search(MainWindow window, string folder, string button = "検索")
		{
			Find<IxbeLio.MFTextBox>(window).Text = folder;
			Click(Find<Button>(window, button));
			// Waits until the worker is idle before returning.
			Pump(() => !window.IsBusy());
		}

		public static List<string> Paths(MyTabPage tab)
		{
			return Find<MyDataGridView>(tab).Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[2].Value).ToList();
		}

		public static string Message(MainWindow window)
		{
			return Find<RichTextBox>(window).Text;
		}

		public static string NewDir()
		{
			// A GUID keeps each test's folder separate; the folders are never deleted.
			string dir = Path.Combine(Path.GetTempPath(), "findImageTest" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>A smooth gradient, so that a reduced copy stays close to the same picture drawn smaller.</summary>
		public static Bitmap Picture(int width, int height, bool inverted = false)
		{
			Bitmap bmp = new Bitmap(width, height);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					// Red follows x, green follows y and blue follows the diagonal, each from 0 to
					// below 255; inverted flips every channel.
					int r = x * 255 / width, g = y * 255 / height, b = (x + y) * 255 / (width + height);
					bmp.SetPixel(x, y, inverted ? Color.FromArgb(255 - r, 255 - g, 255 - b) : Color.FromArgb(r, g, b));
				}
			return bmp;
		}

		public static string Save(Bitmap bmp, string path)
		{
			bmp.Save(path, System.Drawing.Imaging.ImageFormat.Bmp);
			return path;
		}

		/// <summary>One catalog record: pixels bottom row first, 3 bytes (B, G, R) at 24 bits, 2 at 16.</summary>
		public static byte[] Record(string name, Bitmap bmp, int depth = 24, int type = 1, uint time = 0)
		{
			List<byte> pixels = new List<byte>();
			for (int y = bmp.Height - 1; y >= 0; y--)
				for (int x = 0; x < bmp.Width; x++)
				{
					Color c = bmp.GetPixel(x, y);
					// At 16 bits the first byte holds B's top 5 bits and G's top 3, and the second
					// holds G's next 3 bits and R's top 5.
					if (depth == 16)
						pixels.AddRange(new[] { (byte)(c.B & 0xF8 | c.G >> 5), (byte)((c.G >> 2 & 7) << 5 | c.R >> 3) });
					else
						pixels.AddRange(new[] { c.B, c.G, c.R });
				}
			byte[] fname = Encoding.GetEncoding("shift_jis").GetBytes(name);
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			// The length counts itself: 4 bytes of length plus 11 of header fields (type, depth,
			// width, height, time, name length) make 15, then come the name and the pixels.
			w.Write(15 + fname.Length + pixels.Count);
			w.Write((byte)type);
			w.Write((byte)depth);
			w.Write((short)bmp.Width);
			w.Write((short)bmp.Height);
			w.Write(time);
			w.Write((byte)fname.Length);
			w.Write(fname);
			w.Write(pixels.ToArray());
			return ms.ToArray();
		}

		public static string Catalog(string path, params byte[][] records)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			List<byte> all = new List<byte>(Encoding.ASCII.GetBytes("SUECAT"));
			// These bytes follow the magic text to finish the header; the SusieCat test shows that
			// the magic followed by arbitrary text is refused.
			all.AddRange(new byte[] { 1, 2, 0xF2, 0xF7, 0 });
			foreach (byte[] r in records)
				all.AddRange(r);
			File.WriteAllBytes(path, all.ToArray());
			return path;
		}
	}
}
