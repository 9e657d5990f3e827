/*
 * Drives the capture program's form through a capture and through exit, then checks the saved
 * still's colours and the order of device calls that exit leaves. Each test builds a Scanner,
 * which points the camera at a picture that is red on the left and blue on the right and records
 * every device call. It shows the form before pressing its buttons.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using Xunit;

namespace Tests
{
	public class CaptureTests
	{
		[Fact]
		public void CaptureDrawsAndSavesTheStill()
		{
			using (Scanner scanner = new Scanner())
			{
				tCapture.Form1 form = (tCapture.Form1)scanner.Show(new tCapture.Form1());
				string saved = Path.Combine(scanner.Folder, "\\Captured.jpg");
				Scanner.Press(form, "buttonPreviewCapture");
				// Polls for up to five seconds until the file exists and the window shows red then
				// blue.
				bool drawn = Scanner.Until(() => File.Exists(saved) && Scanner.ShowsPicture(form));
				Scanner.Press(form, "buttonExit");

				Assert.True(drawn);
				using (Bitmap still = new Bitmap(saved))
				{
					// Point (100,240) lies in the red left half, where x is below 376, and
					// (650,240) lies in the blue right half.
					Assert.True(Scanner.IsRed(still.GetPixel(100, 240)));
					Assert.True(Scanner.IsBlue(still.GetPixel(650, 240)));
				}
			}
		}

		[Fact]
		public void ExitEndsTheWorkerAndClosesTheScanner()
		{
			using (Scanner scanner = new Scanner())
			{
				tCapture.Form1 form = (tCapture.Form1)scanner.Show(new tCapture.Form1());
				tCapture.Preview preview = (tCapture.Preview)typeof(tCapture.Form1)
					.GetField("_previewObject", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
				// Stopping takes the device longer than EXIT waits; should the Exit request be lost,
				// the timer repeats it so that EXIT's Join returns and the test can fail.
				scanner.Slow = "CBScanner.ImageStreamStop()";
				bool lost = false;
				// The timer first fires after 5 s and then every second. If Press has not returned
				// by then, the flag records that the exit request was lost.
				using (new Timer(state => { lost = true; preview.RequestExit(); }, null, 5000, 1000))
					Scanner.Press(form, "buttonExit");

				Assert.False(lost);
				Thread worker = (Thread)typeof(tCapture.Form1)
					.GetField("_previewThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
				Assert.False(worker.IsAlive);
				// Exit must stop the stream, then capture, then close. Dropping carriage returns
				// lets the match hold with either newline style.
				Assert.EndsWith("CBScanner.ImageStreamStop()\nCBScanner.CaptureImage()\nCBScanner.Close()\n",
					scanner.Told.Replace("\r", ""));
			}
		}
	}
}
