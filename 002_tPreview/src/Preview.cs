/*
 * Runs the preview on a worker thread: CommandLoop sleeps for the preview interval, then acts on
 * the command the UI thread last set. Start begins the scanner's image stream and becomes
 * Continue, which reads and draws one frame per pass. Stop or Capture ends the stream, turns the
 * aimer off and becomes Stopped. Exit ends the loop.
 */
using System.Drawing;
using System.Threading;

using BCD.net;

namespace tPreview
{
	public class Preview
	{
		/// <summary>
		/// Form1 compares RequestCommandState against (int)Start, so Start must stay 0 or both
		/// sides change together.
		/// </summary>
		public enum PreviewCommand
		{
			Start = 0,
			Continue,
			Stop,
			Stopped,
			Capture,
			Exit
		};
		private CBScanner _BScanner;
		/// <summary>
		/// Milliseconds slept before each pass, 1 unless changed.
		/// </summary>
		private int _previewInterval;
		/// <summary>
		/// Written by the UI thread and read by the worker; each request overwrites the last, and
		/// the worker moves it on only if no new request came while it ran the last one.
		/// </summary>
		private Preview.PreviewCommand _command;
		private System.Drawing.Graphics _formGraphics;
		private readonly object _commandLock = new object();

		public Preview(System.Drawing.Graphics formGraphics,CBScanner BScanner)
		{
			_formGraphics = formGraphics;
			_BScanner = BScanner;
			_command = Preview.PreviewCommand.Stopped;
			_previewInterval = 1;
			// The stream is initialised once here; Start and Stop only start and stop it
			// afterwards.
			_BScanner.ImageStreamInit();
		}

		public void Dispose()
		{
			_formGraphics.Dispose();
		}

		public int RequestCommandState()
		{
			return (int)_command;
		}

		public void RequestStart()
		{
			lock (_commandLock) _command = Preview.PreviewCommand.Start;
		}

		public void RequestStop()
		{
			lock (_commandLock) _command = Preview.PreviewCommand.Stop;
		}

		public void RequestCapture()
		{
			lock (_commandLock) _command = Preview.PreviewCommand.Capture;
		}

		public void RequestExit()
		{
			lock (_commandLock) _command = Preview.PreviewCommand.Exit;
		}

		public int GetPreviewInterval()
		{
			return _previewInterval;	
		}

		public void SetPreviewInterval(int newPreviewInterval)
		{
			_previewInterval = newPreviewInterval;
		}

		public void CommandLoop()
		{
			bool fQuit = false;
			while(!fQuit)
			{
				System.Threading.Thread.Sleep(_previewInterval);
				switch(_command)
				{
					case PreviewCommand.Start:
						PreviewStart();
						// If a Capture request arrived while PreviewStart ran, the check leaves
						// Capture in place so the next pass still stops the stream.
						lock (_commandLock) if (_command == PreviewCommand.Start) _command = Preview.PreviewCommand.Continue;
						break;
					case PreviewCommand.Continue:
						PreviewContinue();
						break;
					case PreviewCommand.Stop:
						PreviewStop();
						lock (_commandLock) if (_command == PreviewCommand.Stop) _command = Preview.PreviewCommand.Stopped;
						break;
					case PreviewCommand.Capture:
						PreviewStop();
						lock (_commandLock) if (_command == PreviewCommand.Capture) _command = Preview.PreviewCommand.Stopped;
						break;
					case PreviewCommand.Exit:
						_command = Preview.PreviewCommand.Exit;
						fQuit = true;
						break;
				}
			}
		}
		private void PreviewStart()
		{
			_BScanner.CaptureImage();
			_BScanner.ImageStreamStart();
		}

		private void PreviewContinue()
		{
			// Nothing is drawn on a pass where no frame was read; each bitmap is disposed right
			// after drawing.
			if (_BScanner.ImageStreamRead())
			{
				Bitmap bitmap = _BScanner.GetImageBitmap();
				DrawBitmap(bitmap);
				bitmap.Dispose();
			}
		}

		private void PreviewStop()
		{
			_BScanner.ImageStreamStop();
			_BScanner.AimerOn(false);
		}

		private void PreviewCapture()
		{}

		private void DrawBitmap(Bitmap bitmap)
		{
			// The 752×480 source is squeezed into a 240×200 area at the top of the form, above the
			// check boxes at y 205.
			Rectangle destRect = new Rectangle(0,0,240,200);
			Rectangle srcRect = new Rectangle(0,0,752,480);//752*480
			_formGraphics.DrawImage(bitmap, destRect, srcRect, GraphicsUnit.Pixel);
		}
	}
}
