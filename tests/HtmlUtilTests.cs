using System.Diagnostics;
using System.Drawing;
using DataHandling;
using Xunit;

namespace DataHandling.Tests
{
	public class HtmlUtilTests
	{
		static int Pixel (int x, int y)
		{
			using (Bitmap screen = new Bitmap (1, 1))
			using (Graphics g = Graphics.FromImage (screen)) {
				g.CopyFromScreen (x, y, 0, 0, new Size (1, 1));
				return screen.GetPixel (0, 0).ToArgb ();
			}
		}

		static bool BlueWithin (int x, int y, int millis)
		{
			Stopwatch time = Stopwatch.StartNew ();
			while (time.ElapsedMilliseconds < millis) {
				if (Pixel (x, y) == Color.Blue.ToArgb ()) {
					return true;
				}
			}
			return false;
		}

		// The box 100,100,200x100 is drawn grown by 3 pixels, so its left border runs along x = 97.
		[Fact]
		public void DrawRectangleHighlightsUntilClosed ()
		{
			int background = Pixel (97, 150);
			HtmlUtil.drawRectangle (100, 100, 200, 100);
			Assert.True (BlueWithin (97, 150, 1000));
			HtmlUtil.Close ();
			Assert.Equal (background, Pixel (97, 150));
		}

		[Fact]
		public void NothingIsDrawnWhenDisabled ()
		{
			HtmlUtil.EnableDrawOnScreen = 0;
			try {
				HtmlUtil.drawRectangle (100, 100, 200, 100);
				Assert.False (BlueWithin (97, 150, 600));
			} finally {
				HtmlUtil.EnableDrawOnScreen = 1;
			}
		}
	}
}
