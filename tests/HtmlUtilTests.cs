/*
 * Checks HtmlUtil's on-screen highlight by sampling real screen pixels. drawRectangle must show a
 * blue border within a second, Close must restore the background, and with EnableDrawOnScreen set
 * to 0 no blue appears. CloseWhenTaken uses the log callback to pause the mover thread right after
 * it takes a rectangle, so Close runs in that window and the test can check that the mover still
 * ends.
 */
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Threading;
using DataHandling;
using Xunit;

namespace DataHandling.Tests
{
	// Holds the mover thread just after it has taken a rectangle, until Close has run.
	[DefaultMember ("Write")]
	public class CloseWhenTaken
	{
		public ManualResetEvent taken = new ManualResetEvent (false);
		public ManualResetEvent closed = new ManualResetEvent (false);
		public ManualResetEvent ended = new ManualResetEvent (false);

		public void Write (string line)
		{
			if (line == "Took the pending item...") {
				taken.Set ();
				// Logging happens on the mover thread, so this wait holds the mover in place for
				// up to two seconds while Close runs.
				closed.WaitOne (2000);
			}
			if (line == "Closing Highlighter utility.") {
				closed.Set ();
			}
			if (line == "End of movement") {
				ended.Set ();
			}
		}
	}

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

		/// <summary>
		/// Polls repeatedly until the deadline, since drawing happens asynchronously on another
		/// thread.
		/// </summary>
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
		public void CloseJustAfterTheMoverTookARectangleEndsTheMover ()
		{
			CloseWhenTaken log = new CloseWhenTaken ();
			APIHandling.InitUFTCallBack (log);
			try {
				HtmlUtil.drawRectangle (100, 100, 200, 100);
				Assert.True (log.taken.WaitOne (1000));
				HtmlUtil.Close ();
				Assert.True (log.ended.WaitOne (1000));
			} finally {
				// Clearing the callback keeps later tests from logging into this object, which
				// would block on the event again.
				APIHandling.InitUFTCallBack (null);
			}
		}

		[Fact]
		public void NothingIsDrawnWhenDisabled ()
		{
			HtmlUtil.EnableDrawOnScreen = 0;
			try {
				HtmlUtil.drawRectangle (100, 100, 200, 100);
				Assert.False (BlueWithin (97, 150, 600));
			} finally {
				// Restoring the setting in finally keeps a failed assertion from leaving drawing
				// disabled for other tests.
				HtmlUtil.EnableDrawOnScreen = 1;
			}
		}
	}
}
