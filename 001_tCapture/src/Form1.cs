/*
 * Runs a small scanner capture window: the form creates and enables a CBScanner, then passes it
 * and the form's Graphics to a Preview object whose CommandLoop runs on its own thread. Button
 * clicks only write a request into Preview's shared command field under a lock. The loop polls
 * that field and, on Capture, stops the image stream, fetches a bitmap, draws it scaled on the
 * form and saves it as a JPEG. On exit the form requests Stop, waits, requests Exit, joins the
 * thread, then disposes the graphics and closes the scanner.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using BCD.net;

namespace tCapture
{
	public class Form1 : System.Windows.Forms.Form
	{
		private MainMenu mainMenu1;
        private System.ComponentModel.IContainer components;
        private Button buttonPreviewCapture;
        private Button buttonExit;
        private Preview _previewObject;
        private Thread _previewThread;
        public CBScanner BScanner;

        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.buttonPreviewCapture = new System.Windows.Forms.Button();
            this.buttonExit = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // buttonPreviewCapture
            // 
            this.buttonPreviewCapture.Location = new System.Drawing.Point(0, 217);
            this.buttonPreviewCapture.Name = "buttonPreviewCapture";
            this.buttonPreviewCapture.Size = new System.Drawing.Size(120, 33);
            this.buttonPreviewCapture.TabIndex = 0;
            this.buttonPreviewCapture.Text = "Capture";
            this.buttonPreviewCapture.Click += new System.EventHandler(this.buttonPreviewCapture_Click);
            // 
            // buttonExit
            // 
            this.buttonExit.Location = new System.Drawing.Point(118, 217);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new System.Drawing.Size(120, 33);
            this.buttonExit.TabIndex = 1;
            this.buttonExit.Text = "EXIT";
            this.buttonExit.Click += new System.EventHandler(this.buttonExit_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(238, 250);
            this.Controls.Add(this.buttonExit);
            this.Controls.Add(this.buttonPreviewCapture);
            this.Menu = this.mainMenu1;
            this.Name = "Form1";
            this.Text = "tCapture";
            this.Closed += new System.EventHandler(this.buttonExit_Click);
            this.ResumeLayout(false);

		}
		#endregion

        public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // Enable runs before the Preview constructor calls ImageStreamInit on this same
            // scanner.
            BScanner = new CBScanner();
            BScanner.Enable(true);

            // Preview thread
            _previewObject = new Preview(CreateGraphics(), BScanner);
            // From here on, the UI thread only posts requests and all scanner calls made through
            // Preview run on this worker thread.
            _previewThread = new Thread(new ThreadStart(_previewObject.CommandLoop));
            _previewThread.Start();
        }

		private void buttonPreviewCapture_Click(object sender, System.EventArgs e)
		{
            _previewObject.RequestCapture();
        }

        /// <summary>
        /// Also wired to the form's Closed event, so closing the window runs the same shutdown
        /// sequence.
        /// </summary>
        private void buttonExit_Click(object sender, System.EventArgs e)
        {
            _previewObject.RequestStop();
			// RequestExit overwrites the pending request, so this pause gives the loop time to act
			// on Stop first.
			Thread.Sleep(1000);
 		   	_previewObject.RequestExit();
            // Disposes the form graphics only after Join, so no capture is still drawing on them.
			_previewThread.Join();
            _previewObject.Dispose();

            // The scanner is closed only after the worker thread has ended, so no loop call can
            // reach it afterwards.
            BScanner.Close();
            Application.Exit();
        }

    }

    public class Preview
    {
        private CBScanner _BScanner;
        private int _previewInterval;
        /// <summary>
        /// Written by the UI thread through the Request methods and read by CommandLoop on the
        /// worker thread.
        /// </summary>
        private PreviewCommand _command;
        private Graphics _formGraphics;
        private readonly object _commandLock = new object();

        public Preview(Graphics formGraphics, CBScanner BScanner)
        {
            _formGraphics = formGraphics;
            _BScanner = BScanner;
            _command = PreviewCommand.Stopped;
            // Milliseconds the loop sleeps between polls of the command.
            _previewInterval = 1;
            _BScanner.ImageStreamInit();
        }

        public void Dispose()
        {
			_formGraphics.Dispose();
        }

        public void RequestStop()
        {
            lock (_commandLock) _command = PreviewCommand.Stop;
        }

        public void RequestCapture()
        {
            lock (_commandLock) _command = PreviewCommand.Capture;
        }

        public void RequestExit()
        {
            lock (_commandLock) _command = PreviewCommand.Exit;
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
            bool exitLoop = false;
            while (! exitLoop)
            {
                Thread.Sleep(_previewInterval);
                // Stopped, and any value without its own case, falls to default, so the loop just
                // keeps polling.
                switch (_command)
                {
                    case PreviewCommand.Stop:
                        PreviewStop();
                        // The field is reset only if no new request was written while this case ran.
                        lock (_commandLock) if (_command == PreviewCommand.Stop) _command = PreviewCommand.Stopped;
                        break;
                    case PreviewCommand.Capture:
                        // Capture reuses PreviewStop, so ImageStreamStop and CaptureImage run
                        // before GetImageBitmap.
                        PreviewStop();
                        PreviewCapture();
                        lock (_commandLock) if (_command == PreviewCommand.Capture) _command = PreviewCommand.Stopped;
                        break;
                    case PreviewCommand.Exit:
                        _command = PreviewCommand.Exit;
                        exitLoop = true;
                        break;
                    default:
                        break;
                }
            }
        }

        private void PreviewStop()
        {
            _BScanner.ImageStreamStop();
            _BScanner.CaptureImage();
        }

        private void PreviewCapture()
        {
            Bitmap bitmap = _BScanner.GetImageBitmap();
            DrawBitmap(bitmap);
            // The path is fixed, so each capture replaces the previous file.
            bitmap.Save("\\Captured.jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
            bitmap.Dispose();
        }

		private void DrawBitmap(Bitmap bitmap)
		{
			// Scales the 752x480 source by about 0.32 horizontally (240/752) and about 0.42
			// vertically (200/480), so the aspect ratio is not kept.
			Rectangle rectDst = new Rectangle(0, 0, 240, 200);
			Rectangle rectSrc = new Rectangle(0, 0, 752, 480);
			_formGraphics.DrawImage(bitmap, rectDst, rectSrc, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// Stopped is the idle state that Stop and Capture return to once handled.
        /// </summary>
        private enum PreviewCommand
        {
            Start,
            Continue,
            Stop,
            Stopped,
            Capture,
            Exit
        };
    }
}
