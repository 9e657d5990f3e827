/*
 * Checks the preview program's form: a first press starts the stream and draws frames, and a
 * second press stops it, even while the stream is still starting. The two check boxes set the
 * lights mode, and exit turns everything off before closing. Device calls are read back from the
 * Scanner's record, often as the text added since a snapshot.
 */
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
	public class PreviewTests
	{
		[Fact]
		public void PreviewDrawsFramesUntilTheSecondPress()
		{
			using (Scanner scanner = new Scanner())
			{
				tPreview.Form1 form = (tPreview.Form1)scanner.Show(new tPreview.Form1());
				Scanner.Press(form, "buttonPreviewCapture");
				bool drawn = Scanner.Until(() => Scanner.ShowsPicture(form));
				// Snapshot of the calls so far, so that what the second press adds can be cut off
				// by its length.
				string started = scanner.Told;
				Scanner.Press(form, "buttonPreviewCapture");
				bool stopped = Scanner.Until(() => scanner.Told.Length > started.Length);
				string second = scanner.Told.Substring(started.Length).Replace("\r", "");
				Scanner.Press(form, "buttonExit");

				Assert.Contains("CBScanner.ImageStreamStart()", started);
				Assert.True(drawn);
				Assert.True(stopped);
				// The second press must add exactly these two calls, in this order.
				Assert.Equal("CBScanner.ImageStreamStop()\nCBScanner.AimerOn(False)\n", second);
			}
		}

		[Fact]
		public void ASecondPressWhileThePreviewStartsStillStopsIt()
		{
			using (Scanner scanner = new Scanner())
			{
				tPreview.Form1 form = (tPreview.Form1)scanner.Show(new tPreview.Form1());
				// Recording CaptureImage now sleeps 1.5 s, which holds the worker in its start-up
				// well past the 500 ms pause below.
				scanner.Slow = "CBScanner.CaptureImage()";
				Scanner.Press(form, "buttonPreviewCapture");
				// The second press comes while the worker is still starting the stream.
				Thread.Sleep(500);
				Scanner.Press(form, "buttonPreviewCapture");
				bool stopped = Scanner.Until(() => scanner.Told.Contains("CBScanner.ImageStreamStop()"));
				Scanner.Press(form, "buttonExit");

				Assert.True(stopped);
			}
		}

		[Fact]
		public void AimerAndIlluminationBoxesSetTheLightsMode()
		{
			using (Scanner scanner = new Scanner())
			{
				tPreview.Form1 form = (tPreview.Form1)scanner.Show(new tPreview.Form1());
				CheckBox aimer = (CheckBox)form.Controls["checkBox1"];
				CheckBox illumination = (CheckBox)form.Controls["checkBox2"];
				string modes = "";
				foreach (CheckBox box in new[] { aimer, illumination, aimer, illumination })
				{
					// Each flip is expected to record its lights-mode call at once. The last
					// non-blank line of the record is then appended to modes.
					box.CheckState = box.Checked ? CheckState.Unchecked : CheckState.Checked;
					string told = scanner.Told.TrimEnd();
					modes += told.Substring(told.LastIndexOf('\n') + 1);
				}
				Scanner.Press(form, "buttonExit");

				// The box states (aimer, illumination) go (on, off), (on, on), (off, on), (off,
				// off), and are expected to give modes 1, 0, 2, 3.
				Assert.Equal("CBScanner.SetScanLightsMode(1)CBScanner.SetScanLightsMode(0)"
					+ "CBScanner.SetScanLightsMode(2)CBScanner.SetScanLightsMode(3)", modes);
			}
		}

		[Fact]
		public void ExitTurnsEverythingOffAndClosesTheScanner()
		{
			using (Scanner scanner = new Scanner())
			{
				tPreview.Form1 form = (tPreview.Form1)scanner.Show(new tPreview.Form1());
				Scanner.Press(form, "buttonExit");

				// From idle, exit must end with image mode 0, both lights off, lights mode 0 and
				// then close.
				Assert.EndsWith("CBScanner.SetScanImageMode(0)\nCBScanner.AimerOn(False)\nCBScanner.IlluminationOn(False)\n"
					+ "CBScanner.SetScanLightsMode(0)\nCBScanner.Close()\n", scanner.Told.Replace("\r", ""));
			}
		}
	}
}
