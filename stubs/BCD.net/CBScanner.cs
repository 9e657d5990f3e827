// Stand-in for the scanner device's SDK (BCD.net.dll), which is not in the tree: it drives no
// device. Each call but the per-frame ones prints what the device was told, and the camera's
// frame is the picture named by CBSCANNER_FRAME, else a plain grey one.
using System;
using System.Drawing;

namespace BCD.net
{
	public class CBScanner
	{
		private bool _streaming;

		public CBScanner()
		{
			Tell("CBScanner", "");
		}

		public void Enable(bool enable)
		{
			Tell("Enable", enable);
		}

		public void Close()
		{
			Tell("Close", "");
		}

		public void ImageStreamInit()
		{
			Tell("ImageStreamInit", "");
		}

		public void CaptureImage()
		{
			Tell("CaptureImage", "");
		}

		public void SetScanImageMode(int mode)
		{
			Tell("SetScanImageMode", mode);
		}

		public void SetScanLightsMode(int mode)
		{
			Tell("SetScanLightsMode", mode);
		}

		public void AimerOn(bool on)
		{
			Tell("AimerOn", on);
		}

		public void IlluminationOn(bool on)
		{
			Tell("IlluminationOn", on);
		}

		public void ImageStreamStart()
		{
			Tell("ImageStreamStart", "");
			_streaming = true;
		}

		public void ImageStreamStop()
		{
			Tell("ImageStreamStop", "");
			_streaming = false;
		}

		public bool ImageStreamRead()
		{
			return _streaming;
		}

		/// <summary>
		/// What the camera sees now: the file named by CBSCANNER_FRAME, read afresh on each call,
		/// else a plain grey 752x480 frame.
		/// </summary>
		public Bitmap GetImageBitmap()
		{
			string path = Environment.GetEnvironmentVariable("CBSCANNER_FRAME");
			if (!string.IsNullOrEmpty(path))
			{
				using (Image picture = Image.FromFile(path))
					return new Bitmap(picture);
			}
			Bitmap frame = new Bitmap(752, 480);
			using (Graphics g = Graphics.FromImage(frame))
				g.Clear(Color.Gray);
			return frame;
		}

		private static void Tell(string call, object argument)
		{
			Console.WriteLine("CBScanner." + call + "(" + argument + ")");
		}
	}
}
