/*
 * Shows a scanner preview form: it sets up the scanner with both lights on, hands it and a
 * Graphics for the form to a Preview object, and runs that object's CommandLoop on a separate
 * thread. The Preview/Capture button alternates between asking the loop to start streaming and
 * asking it to stop, and the two check boxes turn the aimer and illumination on or off. Exit, also
 * wired to the form's Closed event, stops the stream, turns every light off, ends and joins the
 * loop thread, then closes the scanner.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

using BCD.net;

namespace tPreview
{
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Values act as two bits, illumination 1 and aimer 2, so both on is 3; each is cast to int
		/// for SetScanLightsMode.
		/// </summary>
		public enum SCANLIGHTSMODE
		{
			SCANLIGHTSMODE_OFF = 0,
			SCANLIGHTSMODE_ILLUM_ONLY_ON = 1,
			SCANLIGHTSMODE_AIMER_ONLY_ON = 2,
			SCANLIGHTSMODE_ON = 3
		};

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Button buttonPreviewCapture;
		private System.Windows.Forms.Button buttonExit;
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.CheckBox checkBox2;
		/// <summary>
		/// UI-side record of what the next Preview/Capture click does, kept apart from Preview's
		/// own command field.
		/// </summary>
		private enum PreviewState {Started, Stopped};
		private PreviewState _previewState;

		private Preview _previewObject;
		private System.Threading.Thread _previewThread;
		public CBScanner BScanner;
		
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.buttonPreviewCapture = new System.Windows.Forms.Button();
			this.buttonExit = new System.Windows.Forms.Button();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.checkBox2 = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// buttonPreviewCapture
			// 
			this.buttonPreviewCapture.Location = new System.Drawing.Point(0, 232);
			this.buttonPreviewCapture.Name = "buttonPreviewCapture";
			this.buttonPreviewCapture.Size = new System.Drawing.Size(118, 33);
			this.buttonPreviewCapture.TabIndex = 0;
			this.buttonPreviewCapture.Text = "Preview/Capture";
			this.buttonPreviewCapture.Click += new System.EventHandler(this.buttonPreviewCapture_Click);
			// 
			// buttonExit
			// 
			this.buttonExit.Location = new System.Drawing.Point(118, 232);
			this.buttonExit.Name = "buttonExit";
			this.buttonExit.Size = new System.Drawing.Size(118, 33);
			this.buttonExit.TabIndex = 1;
			this.buttonExit.Text = "EXIT";
			this.buttonExit.Click += new System.EventHandler(this.buttonExit_Click);
			// 
			// checkBox1
			// 
			this.checkBox1.Checked = true;
			this.checkBox1.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBox1.Location = new System.Drawing.Point(5, 205);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(108, 20);
			this.checkBox1.TabIndex = 2;
			this.checkBox1.Text = "AIMER";
			this.checkBox1.CheckStateChanged += new System.EventHandler(this.checkBox1_CheckStateChanged);
			// 
			// checkBox2
			// 
			this.checkBox2.Checked = true;
			this.checkBox2.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBox2.Location = new System.Drawing.Point(118, 205);
			this.checkBox2.Name = "checkBox2";
			this.checkBox2.Size = new System.Drawing.Size(108, 20);
			this.checkBox2.TabIndex = 3;
			this.checkBox2.Text = "ILLUMINATION";
			this.checkBox2.CheckStateChanged += new System.EventHandler(this.checkBox2_CheckStateChanged);
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(238, 270);
			this.Controls.Add(this.checkBox2);
			this.Controls.Add(this.checkBox1);
			this.Controls.Add(this.buttonExit);
			this.Controls.Add(this.buttonPreviewCapture);
			this.Menu = this.mainMenu1;
			this.Name = "Form1";
			this.Text = "tPreview";
			this.Closed += new System.EventHandler(this.buttonExit_Click);
			this.ResumeLayout(false);

		}
		#endregion
		
		public Form1()
		{
			#region
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			#endregion

			BScanner = new CBScanner();
			BScanner.Enable(true);
			BScanner.SetScanImageMode(1);
			BScanner.SetScanLightsMode((int)SCANLIGHTSMODE.SCANLIGHTSMODE_ON);

			_previewState = PreviewState.Stopped;
			// Preview draws through this Graphics from its worker thread and disposes it in its
			// Dispose.
			_previewObject = new Preview(this.CreateGraphics(),BScanner);
			// The loop starts at once but idles, because Preview begins in the Stopped command.
			_previewThread = new System.Threading.Thread(new System.Threading.ThreadStart(_previewObject.CommandLoop));
			_previewThread.Start();
		}

		/// <summary>
		/// First click (Stopped) starts streaming and sets the aimer from its check box; the next
		/// click (Started) requests Capture, which the worker handles by stopping the stream and
		/// turning the aimer off.
		/// </summary>
		private void buttonPreviewCapture_Click(object sender, System.EventArgs e)
		{
			switch (_previewState)
			{
				case PreviewState.Started:
					_previewState = PreviewState.Stopped;
					_previewObject.RequestCapture();
					break;
				case PreviewState.Stopped:
					_previewState = PreviewState.Started;
					_previewObject.RequestStart();
					BScanner.AimerOn(checkBox1.Checked);
					break;
				default:
					break;
			}
		}

		private void buttonExit_Click(object sender, System.EventArgs e)
		{
			_previewObject.RequestStop();

			// Gives the worker time to pick up the Stop request and run PreviewStop before the
			// lights are switched off here.
			System.Threading.Thread.Sleep(1000);
			BScanner.SetScanImageMode(0);
			BScanner.AimerOn(false);
			BScanner.IlluminationOn(false);
			BScanner.SetScanLightsMode((int)SCANLIGHTSMODE.SCANLIGHTSMODE_OFF);

			_previewObject.RequestExit();
			// Joining before disposing means the worker has left CommandLoop and cannot draw into
			// the disposed Graphics or use the closed scanner.
			_previewThread.Join();
			_previewObject.Dispose();
			BScanner.Close();
			System.Windows.Forms.Application.Exit();
		}

		/// <summary>
		/// The aimer is switched directly only while the pending command is still Start; the lights
		/// mode is then set from both boxes in either case.
		/// </summary>
		private void checkBox1_CheckStateChanged(object sender, System.EventArgs e)
		{
			bool fAimerOn, fIlluminationOn;
			fAimerOn = checkBox1.Checked;
			fIlluminationOn = checkBox2.Checked;

			if (_previewObject.RequestCommandState() == (int)Preview.PreviewCommand.Start)
			{
				if (fAimerOn == false)
					BScanner.AimerOn(false);
				else
					BScanner.AimerOn(true);
			}


			// Example: aimer unchecked and illumination checked gives ILLUM_ONLY_ON (1).
			if (false == fAimerOn && false == fIlluminationOn)
				BScanner.SetScanLightsMode((int)SCANLIGHTSMODE.SCANLIGHTSMODE_OFF);
			else if (false == fAimerOn && true == fIlluminationOn)
				BScanner.SetScanLightsMode((int)SCANLIGHTSMODE.SCANLIGHTSMODE_ILLUM_ONLY_ON);
			else  if (true == fAimerOn && false == fIlluminationOn)
				BScanner.SetScanLightsMode((int)SCANLIGHTSMODE.SCANLIGHTSMODE_AIMER_ONLY_ON);
			else
				BScanner.SetScanLightsMode((int)SCANLIGHTSMODE.SCANLIGHTSMODE_ON);
		}

		/// <summary>
		/// Same as the aimer handler but switches illumination directly; the lights mode is still
		/// built from both boxes.
		/// </summary>
		private void checkBox2_CheckStateChanged(object sender, System.EventArgs e)
		{
			bool fAimerOn, fIlluminationOn;
			fAimerOn = checkBox1.Checked;
			fIlluminationOn = checkBox2.Checked;

			if (_previewObject.RequestCommandState() == (int)Preview.PreviewCommand.Start)
			{
				if (fIlluminationOn == false)
					BScanner.IlluminationOn(false);
				else
					BScanner.IlluminationOn(true);
			}

			if (false == fAimerOn && false == fIlluminationOn)
				BScanner.SetScanLightsMode((int)SCANLIGHTSMODE.SCANLIGHTSMODE_OFF);
			else if (false == fAimerOn && true == fIlluminationOn)
				BScanner.SetScanLightsMode((int)SCANLIGHTSMODE.SCANLIGHTSMODE_ILLUM_ONLY_ON);
			else  if (true == fAimerOn && false == fIlluminationOn)
				BScanner.SetScanLightsMode((int)SCANLIGHTSMODE.SCANLIGHTSMODE_AIMER_ONLY_ON);
			else
				BScanner.SetScanLightsMode((int)SCANLIGHTSMODE.SCANLIGHTSMODE_ON);

		}
	}
}
