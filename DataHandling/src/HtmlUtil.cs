using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;

using System.Drawing;
using System.Windows.Forms;
using log4net;
using log4net.Config;

using System.Threading;
using System.Runtime.InteropServices;



namespace DataHandling
{
	/// <summary>
	/// Draws temporary highlight boxes straight on the screen device context; requests go through a
	/// queue to a mover thread, which starts one drawing thread per rectangle.
	/// </summary>
	public class HtmlUtil
	{
		/// <summary>
		/// Values of 0 or less turn drawing off in drawRectangle.
		/// </summary>
		private static int enableDrawOnScreen = 1;
		public static int EnableDrawOnScreen {
			get {
				return enableDrawOnScreen;
			}
			set {
				enableDrawOnScreen = value;
			}
		}
		[DllImport("user32.dll")]
		public static extern IntPtr GetDesktopWindow();
		[DllImport("User32.dll")]
		public static extern IntPtr GetWindowDC(IntPtr hwnd);
		[DllImport("User32.dll")]
		public static extern void ReleaseDC(IntPtr hwnd, IntPtr dc);
		[DllImport("User32.dll")]
		public static extern IntPtr GetDC(IntPtr hwnd);
		[DllImport("user32.dll")]
		static extern bool InvalidateRect(IntPtr hWnd, IntPtr lpRect, bool bErase);

		private static BlockingCollection<Rectangle> pendingItems = null;

		private static ConcurrentDictionary<Thread, int> runningThreads = null;

		private static Thread moverThread = null;

		public HtmlUtil()
		{
		}

		/// <summary>
		/// Close works on static state, so collecting any instance tears down the highlighter for
		/// all callers.
		/// </summary>
		~HtmlUtil()
		{
			Close();
		}

		private static void init()
		{
			APIHandling.logMessage("Initializing Highlighter utility.");
			pendingItems = new BlockingCollection<Rectangle>();
			runningThreads = new ConcurrentDictionary<Thread,Int32>();
			moverThread = new Thread(new System.Threading.ThreadStart(moveFromPendingToRunning));
			moverThread.Start ();
		}

		private static void moveFromPendingToRunning(){
			APIHandling.logMessage("Inside MoverThread...");
			// Close nulls the static fields from another thread, so this thread keeps its own queue.
			BlockingCollection<Rectangle> items = pendingItems;
			// Loops until Close calls CompleteAdding; Take then throws InvalidOperationException,
			// which ends the loop.
			while (items != null && !items.IsAddingCompleted) {
				try {
					Rectangle rect = items.Take ();
					APIHandling.logMessage("Took the pending item...");
					// A rectangle taken just as Close ran is dropped instead of drawn.
					if (items.IsAddingCompleted) {
						continue;
					}
					APIHandling.logMessage("Starting new thread...");
					Thread runningThread = new Thread (new ParameterizedThreadStart (drawRectangleInternal));
					runningThread.Start (rect);
					ConcurrentDictionary<Thread, int> running = runningThreads;
					if (running != null)
					{
						// Recorded so Close can abort drawings still running.
						running [runningThread] = 1;
					}
					else
					{
						// abort when the running threads map is gone
						try 
						{
							runningThread.Abort();
						}
						catch (Exception) {
							// exception means current thread is killed, so no need to do more on this
						}
					}
				} catch (InvalidOperationException) {
					// this means pending items are completed
					break;
				}
			}
			APIHandling.logMessage("End of movement");
		}

		public static void drawRectangle(int x, int y, int width, int height){
			// if draw on screen is disabled, simply return
			if (enableDrawOnScreen <= 0) {
				return;
			}
			// Lazy start; later calls reuse the same queue and thread.
			if (moverThread == null)
			{
				// init only if required
				init();
			}
			Rectangle rect = new Rectangle(x,y, width, height);
			pendingItems.Add (rect);
			APIHandling.logMessage("Added Rectangle to Queue");
		}

		private static void drawRectangleInternal(object rectObject)
		{
			IntPtr desktopPtr = IntPtr.Zero;
			Graphics g = null;
			SolidBrush b = null;
			Pen p = null;
			try
			{
				Rectangle target = (Rectangle)rectObject;
				// Grows the box by 3 pixels on each side so the border lies outside the target:
				// 10,10,100x50 becomes 7,7,106x56.
				Rectangle rect = new Rectangle(target.X - 3, target.Y - 3, target.Width + 6, target.Height + 6);

				desktopPtr = GetDC(IntPtr.Zero);
				g = Graphics.FromHdc(desktopPtr);

				b = new SolidBrush(Color.Blue);
				p = new Pen(b);
				p.Width = 2;
				// draw rectangle 5 times, 250 ms apart
				for (int i = 0; i < 5; i++)
				{
					g.DrawRectangle(p, rect);
					Thread.Sleep(250);
				}
			}
			catch (Exception e) {
				APIHandling.logMessage("drawRectangleInternal #1 - EXCEPTION: " + e.Message);

			}
			finally
			{
				// refresh the screen so that highligted area should be cleared.
				try
				{
					// Runs even after errors or an abort, so the drawing objects and the screen's
					// device context are released, the screen is repainted and the thread leaves the map.
					p?.Dispose();
					b?.Dispose();
					g?.Dispose();
					if (desktopPtr != IntPtr.Zero) ReleaseDC(IntPtr.Zero, desktopPtr);
					refreshDesktop();
					int throwAway = 0;
					ConcurrentDictionary<Thread, int> running = runningThreads;
					var isRemovingSucceeded = running != null && running.TryRemove (Thread.CurrentThread, out throwAway);
					APIHandling.logMessage("Thread removed? " + isRemovingSucceeded.ToString());
				} catch (Exception e) {
					APIHandling.logMessage("drawRectangleInternal #2 - EXCEPTION: " + e.Message);
				}
			}
		}

		private static void refreshDesktop()
		{
			// A null window handle invalidates every window, forcing a full repaint that wipes the
			// drawn boxes.
			InvalidateRect(IntPtr.Zero, IntPtr.Zero, true);
		}

		/// <summary>
		/// Close then init: drops queued rectangles, stops active drawings and starts a fresh mover
		/// thread.
		/// </summary>
		public static void resetHighlights()
		{
			Close();
			init ();
		}


		public static void Close()
		{
			try{
				if (moverThread != null && moverThread.IsAlive)
				{
					// stop further accumulation of rectangle in the queue
					if (pendingItems != null) {
						// Ends the mover loop as soon as the queue drains.
						pendingItems.CompleteAdding ();
					}
				}
				// terminate all running threads
				if (runningThreads != null)
				{
					foreach (var runningThread in runningThreads.Keys) {
						if (runningThread != null && runningThread.IsAlive)
						{
							try
							{
								runningThread.Abort();
							}
							catch (Exception)
							{
								// exception means current thread is killed, so no need to do more on this
							}
						}
					}
				}
			}
			finally
			{
				// Nulling moverThread lets the next drawRectangle re-initialise.
				moverThread = null;
				pendingItems = null;
				runningThreads = null;
				try {
					refreshDesktop();
				} catch (Exception) {
				}
				try {
					// refresh again after 250 ms.
					// some times highlights don't go away
					Thread.Sleep (250);
					refreshDesktop();
				} catch (Exception) {
				}
				APIHandling.logMessage("Closing Highlighter utility.");
			}



		}

	}
}
