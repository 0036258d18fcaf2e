/*
 * Checks the program's rules one at a time with small inputs whose results can be worked out by
 * hand: resizing, flipping and fitting in ImageProcess, placement arithmetic in MFExtention,
 * reading catalog records in SusieCat, ranking in CheckImage, similarity text, and thumbnail sort
 * orders. Only the CheckImage test needs a real MainWindow, for its tab and its maxCandidate.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using IxbeLio;
using Xunit;
using static findImage.Tests.Ui;

namespace findImage.Tests
{
	public class RuleTests
	{
		static byte[] Resize(byte[] src, int srcWidth, int srcHeight, int srcStride, int dstWidth, int dstHeight)
		{
			// Output is packed three bytes per pixel with no row padding, a stride of width × 3.
			byte[] dst = new byte[dstWidth * dstHeight * 3];
			ImageProcess.resizeImage(src, srcWidth, srcHeight, srcStride, dst, dstWidth, dstHeight, dstWidth * 3);
			return dst;
		}

		[Fact]
		public void ImageProcessAveragesInterpolatesCopiesFlipsAndFits()
		{
			// Four pixels in one 12-byte row; the last three bytes lie past the stride and must be
			// ignored.
			byte[] row = { 10, 20, 30, 30, 40, 50, 50, 60, 70, 70, 80, 90, 0, 0, 0 };
			// Halving averages neighbours: (10,20,30) and (30,40,50) give (20,30,40). Enlarging 2
			// to 3 keeps both ends and puts their midpoint between them.
			Assert.Equal(new byte[] { 20, 30, 40, 60, 70, 80 }, Resize(row, 4, 1, 12, 2, 1));
			Assert.Equal(new byte[] { 10, 20, 30, 20, 30, 40, 30, 40, 50 }, Resize(row, 2, 1, 6, 3, 1));
			byte[] column = { 10, 20, 30, 30, 40, 50, 50, 60, 70, 70, 80, 90 };
			// The same results for a column, one 3-byte pixel per row.
			Assert.Equal(new byte[] { 20, 30, 40, 60, 70, 80 }, Resize(column, 1, 4, 3, 1, 2));
			Assert.Equal(new byte[] { 10, 20, 30, 20, 30, 40, 30, 40, 50 }, Resize(column, 1, 2, 3, 1, 3));
			// Rows of 6 pixel bytes padded to a stride of 8; an equal-size copy drops the padding.
			byte[] padded = { 1, 2, 3, 4, 5, 6, 0, 0, 7, 8, 9, 10, 11, 12, 0, 0 };
			Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 }, Resize(padded, 2, 2, 8, 2, 2));

			byte[] rows = { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
			ImageProcess.flipud(rows, 3, 3);
			// The three 3-byte rows come back in reverse order.
			Assert.Equal(new byte[] { 7, 8, 9, 4, 5, 6, 1, 2, 3 }, rows);

			int width, height;
			ImageProcess.CalcSmallSize(800, 600, 200, out width, out height);
			// The longer side goes to the limit and the other scales with it: 600 × 200 / 800 =
			// 150.
			Assert.Equal(new[] { 200, 150 }, new[] { width, height });
			ImageProcess.CalcSmallSize(600, 800, 200, out width, out height);
			Assert.Equal(new[] { 150, 200 }, new[] { width, height });
			ImageProcess.CalcSmallSize(30, 30, 96, out width, out height);
			// Smaller pictures are enlarged too: 30×30 becomes 96×96.
			Assert.Equal(new[] { 96, 96 }, new[] { width, height });
		}

		[Fact]
		public void MFExtentionPlacesSizesAndAnchors()
		{
			// The anchor covers x 100..150 and y 200..240; the two controls' margins differ on
			// every side, so each case shows which margin it uses.
			Control anchor = new Control { Location = new Point(100, 200), Size = new Size(50, 40), Margin = new Padding(1, 2, 3, 4) };
			Control obj = new Control { Size = new Size(20, 10), Margin = new Padding(5, 6, 7, 8) };
			MFExtention mf = new MFExtention(obj);
			AnchorStyles left = AnchorStyles.Left, right = AnchorStyles.Right, top = AnchorStyles.Top, bottom = AnchorStyles.Bottom;
			// Worked positions: LeftOf 100 − 20 − 7 = 73 and TopOf 200 − 10 − 8 = 182 use obj's
			// margins; RightOf 150 + 3 = 153 and BottomOf 240 + 4 = 244 use the anchor's; CenterOf
			// 100 + (50 − 20) / 2 = 115; LeftIn 100 + 5 = 105; RightIn 150 − 20 − 7 = 123;
			// BottomIn 240 − 10 − 8 = 222.
			var cases = new[]
			{
				Tuple.Create(HorizontalLocation.LeftSame, VerticalLocation.TopSame, new Point(100, 200), left | top),
				Tuple.Create(HorizontalLocation.RightSame, VerticalLocation.BottomSame, new Point(130, 230), right | bottom),
				Tuple.Create(HorizontalLocation.LeftOf, VerticalLocation.TopOf, new Point(73, 182), right | top),
				Tuple.Create(HorizontalLocation.RightOf, VerticalLocation.BottomOf, new Point(153, 244), left | top),
				Tuple.Create(HorizontalLocation.CenterOf, VerticalLocation.CenterOf, new Point(115, 215), left | right | top | bottom),
				Tuple.Create(HorizontalLocation.LeftIn, VerticalLocation.TopIn, new Point(105, 206), left | top),
				Tuple.Create(HorizontalLocation.RightIn, VerticalLocation.BottomIn, new Point(123, 222), right | bottom),
			};
			foreach (var c in cases)
			{
				mf.SetLocation(anchor, c.Item1, c.Item2);
				Assert.Equal(c.Item3, obj.Location);
				Assert.Equal(c.Item4, obj.Anchor);
			}
			// Null references put the control at the origin and clear its anchors.
			mf.SetLocation(null, HorizontalLocation.RightOf, null, VerticalLocation.BottomOf);
			Assert.Equal(Point.Empty, obj.Location);
			Assert.Equal(AnchorStyles.None, obj.Anchor);

			// The start edge is LeftOf read as an edge, 100 − 1 = 99, and each width is end − 99,
			// e.g. RightSame 150 − 99 = 51; LeftOf's end, 100 − 7 = 93, lies before the start and
			// gives 0.
			int[] widths = { 1, 51, 0, 54, 26, 6, 44 };
			HorizontalLocation[] hs = { HorizontalLocation.LeftSame, HorizontalLocation.RightSame, HorizontalLocation.LeftOf,
				HorizontalLocation.RightOf, HorizontalLocation.CenterOf, HorizontalLocation.LeftIn, HorizontalLocation.RightIn };
			for (int i = 0; i < hs.Length; i++)
			{
				obj.Anchor = top;
				mf.SetWidth(anchor, HorizontalLocation.LeftOf, anchor, hs[i]);
				Assert.Equal(new Size(widths[i], 10), obj.Size);
				// Setting a width adds Left and Right to the anchors already present.
				Assert.Equal(top | left | right, obj.Anchor);
			}
			// Heights start at 200 − 2 = 198: BottomOf gives 244 − 198 = 46, and TopOf's end, 200
			// − 8 = 192, gives 0.
			int[] heights = { 2, 42, 0, 46, 22, 8, 34 };
			VerticalLocation[] vs = { VerticalLocation.TopSame, VerticalLocation.BottomSame, VerticalLocation.TopOf,
				VerticalLocation.BottomOf, VerticalLocation.CenterOf, VerticalLocation.TopIn, VerticalLocation.BottomIn };
			for (int i = 0; i < vs.Length; i++)
			{
				obj.Anchor = left;
				mf.SetHeight(anchor, VerticalLocation.TopOf, anchor, vs[i]);
				Assert.Equal(heights[i], obj.Height);
				Assert.Equal(left | top | bottom, obj.Anchor);
			}

			Control other = new Control { Location = new Point(90, 250), Size = new Size(30, 20), Margin = new Padding(6, 1, 1, 9) };
			Control around = MFExtention.GetAroundControl(anchor, other);
			// The surrounding control spans both: x from 90 to 150, y from 200 to 270.
			Assert.Equal(new Rectangle(90, 200, 60, 70), around.Bounds);
			// Each margin comes from the control on that side: left and bottom from other, top and
			// right from anchor.
			Assert.Equal(new Padding(6, 2, 3, 9), around.Margin);
		}

		[Fact]
		public void SusieCatReadsCatalogRecordsAndNamesTheirFiles()
		{
			string dir = NewDir();
			// Unreadable content and a missing file both just make NextThumb return false.
			foreach (byte[] content in new[] { new byte[] { 1, 2, 3 }, System.Text.Encoding.ASCII.GetBytes("SUECAT no end mark") })
			{
				File.WriteAllBytes(Path.Combine(dir, "bad.sue"), content);
				using (SusieCat bad = new SusieCat(Path.Combine(dir, "bad.sue")))
					Assert.False(bad.NextThumb());
			}
			using (SusieCat missing = new SusieCat(Path.Combine(dir, "missing.sue")))
				Assert.False(missing.NextThumb());

			Bitmap twoRows = new Bitmap(2, 2);
			twoRows.SetPixel(0, 0, Color.FromArgb(1, 2, 3));
			twoRows.SetPixel(1, 0, Color.FromArgb(4, 5, 6));
			twoRows.SetPixel(0, 1, Color.FromArgb(7, 8, 9));
			twoRows.SetPixel(1, 1, Color.FromArgb(10, 11, 12));
			Bitmap one = new Bitmap(1, 1);
			one.SetPixel(0, 0, Color.FromArgb(0x37, 0x5B, 0xC9));
			// The record with type 2 and the 8-bit record are skipped, and the last record is cut
			// off inside its name.
			string path = Catalog(Path.Combine(dir, "set.sue"),
				Record("skipped", one, 24, 2),
				Record("写真.jpg", twoRows, 24, 1, 1234),
				Record("eight", one, 8),
				Record("sixteen.jpg", one, 16),
				Record("cut short", twoRows, 16).Take(22).ToArray());
			using (SusieCat cat = new SusieCat(path))
			{
				Assert.True(cat.NextThumb());
				Assert.Equal("写真.jpg", cat.fname);
				Assert.Equal(new[] { 2, 2, 24 }, new[] { cat.width, cat.height, cat.bitDepth });
				Assert.Equal(1234u, cat.time);
				// The image keeps the file's layout: bottom row first, each pixel as B, G, R.
				Assert.Equal(new byte[] { 9, 8, 7, 12, 11, 10, 3, 2, 1, 6, 5, 4 }, cat.image);
				Bitmap shown = cat.getBitmap();
				// getBitmap turns it upright.
				Assert.Equal(Color.FromArgb(4, 5, 6).ToArgb(), shown.GetPixel(1, 0).ToArgb());
				Assert.Equal(Color.FromArgb(7, 8, 9).ToArgb(), shown.GetPixel(0, 1).ToArgb());

				Assert.True(cat.NextThumb());
				Assert.Equal("sixteen.jpg", cat.fname);
				Assert.Equal(16, cat.bitDepth);
				// The 16-bit pixel keeps the top 5, 6 and 5 bits of its channels with the rest
				// zero: 0xC9 → 0xC8, 0x5B → 0x58, 0x37 → 0x30.
				Assert.Equal(new byte[] { 0xC8, 0x58, 0x30 }, cat.image);
				// The cut record ends the catalog.
				Assert.False(cat.NextThumb());
				Assert.True(cat.isArchives());
			}

			Assert.Equal(Path.Combine("/pics", "set", "a.jpg"), SusieCat.GetThumbFullPathName("/pics/set.sue", "a.jpg"));
			// A named catalog maps its entries into a folder of the same name; _thumbnl.sue, here
			// in lower case, maps them beside itself.
			Assert.Equal(Path.Combine("/pics", "a.jpg"), SusieCat.GetThumbFullPathName("/pics/_thumbnl.sue", "a.jpg"));
		}

		[Fact]
		public void CheckImageKeepsTheBestMatchesInOrder()
		{
			string dir = NewDir();
			string path = Catalog(Path.Combine(dir, "_THUMBNL.SUE"),
				Enumerable.Range(0, 5).Select(i => Record("n" + i, Picture(2, 2))).ToArray());
			// Each SusieCat advances to a different record, so thumbs[i] stands on record n + i.
			SusieCat[] thumbs = Enumerable.Range(0, 5).Select(i =>
			{
				SusieCat cat = new SusieCat(path);
				for (int k = 0; k <= i; k++)
					cat.NextThumb();
				return cat;
			}).ToArray();
			using (MainWindow window = Open())
			{
				window.maxCandidate = 3;
				MyTabPage tab = Tabs(window)[0];
				// With a limit of 3, scores 0.5, 0.9 and 0.7 come out ordered n1, n2, n0.
				tab.CheckImage(0.5, thumbs[0], path);
				tab.CheckImage(0.9, thumbs[1], path);
				tab.CheckImage(0.7, thumbs[2], path);
				Assert.Equal(new[] { "n1", "n2", "n0" }.Select(n => Path.Combine(dir, n)), Paths(tab));

				// n3 ties n2 at 0.7 and goes ahead of it, pushing n0 out; 0.6 is below the last
				// kept score and is dropped; checking n1 again adds no row.
				tab.CheckImage(0.7, thumbs[3], path);
				tab.CheckImage(0.6, thumbs[4], path);
				tab.CheckImage(0.95, thumbs[1], path);
				Assert.Equal(new[] { "n1", "n3", "n2" }.Select(n => Path.Combine(dir, n)), Paths(tab));
				// Equal scores show equal text.
				Assert.Equal(new[] { "73%", "35%", "35%" },
					Find<MyDataGridView>(tab).Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value));
			}
		}

		[Fact]
		public void SimilarityTextAndMinMax()
		{
			Assert.Equal("100%", Search.corr2string(1.0));
			Assert.Equal("13%", Search.corr2string(0.5));
			Assert.Equal("89%", Search.corr2string(0.951));
			int min, max;
			Misc.GetMinMax(7, 3, out min, out max);
			// The order of the two arguments does not matter.
			Assert.Equal(new[] { 3, 7 }, new[] { min, max });
			Misc.GetMinMax(3, 7, out min, out max);
			Assert.Equal(new[] { 3, 7 }, new[] { min, max });
		}

		[Fact]
		public void ThumbnailsSortByEachOrder()
		{
			Bitmap bmp = new Bitmap(1, 1);
			// As the expected lists show, the third constructor argument orders by time (a 10, c
			// 20, b 30), the fourth by length (b 100, c 200, a 300) and the fifth by number.
			Thumbnail b = new Thumbnail(bmp, "b.png", 30, 100, 0, null);
			Thumbnail a = new Thumbnail(bmp, "a.jpg", 10, 300, 1, null);
			Thumbnail c = new Thumbnail(bmp, "c.bmp", 20, 200, 2, null);
			var orders = new Dictionary<Comparison<Thumbnail>, Thumbnail[]>
			{
				{ Thumbnail.CompareByNo, new[] { b, a, c } },
				{ Thumbnail.CompareByFnameUp, new[] { a, b, c } },
				{ Thumbnail.CompareByFnameDown, new[] { c, b, a } },
				{ Thumbnail.CompareByExtUp, new[] { c, a, b } },
				{ Thumbnail.CompareByExtDown, new[] { b, a, c } },
				{ Thumbnail.CompareByTimeUp, new[] { a, c, b } },
				{ Thumbnail.CompareByTimeDown, new[] { b, c, a } },
				{ Thumbnail.CompareByLengthUp, new[] { b, c, a } },
				{ Thumbnail.CompareByLengthDown, new[] { a, c, b } },
			};
			foreach (var order in orders)
			{
				List<Thumbnail> list = new List<Thumbnail> { c, a, b };
				list.Sort(order.Key);
				Assert.Equal(order.Value, list);
			}
		}
	}
}
