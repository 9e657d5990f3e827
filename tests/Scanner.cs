using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Runs one program's real Form1 on a display, with the stand-in's lines caught and the
	/// camera pointed at a picture: left half red, right half blue.
	/// </summary>
	public class Scanner : IDisposable
	{
		public readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		private readonly Lines _told = new Lines();
		private readonly TextWriter _sync;
		private readonly TextWriter _console = Console.Out;

		public Scanner()
		{
			Directory.CreateDirectory(Folder);
			Environment.CurrentDirectory = Folder;
			string frame = Path.Combine(Folder, "frame.png");
			using (Bitmap picture = new Bitmap(752, 480))
			using (Graphics g = Graphics.FromImage(picture))
			{
				g.Clear(Color.Red);
				g.FillRectangle(Brushes.Blue, 376, 0, 376, 480);
				picture.Save(frame);
			}
			Environment.SetEnvironmentVariable("CBSCANNER_FRAME", frame);
			_sync = TextWriter.Synchronized(_told);
			Console.SetOut(_sync);
		}

		/// <summary>The stand-in's line that the device takes 1.5 s over, longer than EXIT's one-second wait.</summary>
		public string Slow
		{
			set { _told.Slow = value; }
		}

		public string Told
		{
			get { lock (_sync) return _told.ToString(); }
		}

		public Form Show(Form form)
		{
			form.Show();
			Until(() => form.Visible);
			return form;
		}

		public static void Press(Form form, string name)
		{
			((Button)form.Controls[name]).PerformClick();
		}

		/// <summary>Waits up to five seconds for the condition, keeping the window alive.</summary>
		public static bool Until(Func<bool> condition)
		{
			for (int i = 0; i < 100 && !condition(); i++)
			{
				Application.DoEvents();
				Thread.Sleep(50);
			}
			return condition();
		}

		/// <summary>Whether the top 240x200 of the window shows the picture: red, then blue.</summary>
		public static bool ShowsPicture(Form form)
		{
			using (Bitmap screen = new Bitmap(240, 200))
			{
				using (Graphics g = Graphics.FromImage(screen))
					g.CopyFromScreen(form.PointToScreen(Point.Empty), Point.Empty, screen.Size);
				return IsRed(screen.GetPixel(60, 100)) && IsBlue(screen.GetPixel(180, 100));
			}
		}

		public static bool IsRed(Color c)
		{
			return c.R > 200 && c.G < 60 && c.B < 60;
		}

		public static bool IsBlue(Color c)
		{
			return c.B > 200 && c.R < 60 && c.G < 60;
		}

		public void Dispose()
		{
			Console.SetOut(_console);
			Environment.SetEnvironmentVariable("CBSCANNER_FRAME", null);
		}

		private class Lines : StringWriter
		{
			public string Slow;

			public override void WriteLine(string value)
			{
				if (value == Slow)
					Thread.Sleep(1500);
				base.WriteLine(value);
			}
		}
	}
}
