using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace OblaLor
{
	/// <summary>
	/// Summary description for N49Progress.
	/// </summary>
	public class N49Progress : System.Windows.Forms.Form
	{
		#region delegates
		public delegate void DoWorkEvent();
		public event N49Progress.DoWorkEvent DoWork;
		public event N49Progress.CompletedEvent Completed;
		public delegate void CompletedEvent();
		#endregion delegates

		private System.Windows.Forms.Label lblProgressInfo;
		private System.Windows.Forms.ProgressBar pbProgress;
		private System.ComponentModel.BackgroundWorker worker;
		private System.ComponentModel.IContainer components = null;

		public N49Progress()
		{
			InitializeComponent();
			// Turns off cross-thread checks for every control in the process, which lets DoWork
			// handlers touch this form's label from the worker thread.
			Control.CheckForIllegalCrossThreadCalls = false;
		}
		#region properties
		/// <summary>
		/// The exception DoWork threw on the last run, or null when it finished
		/// </summary>
		public Exception Error { get; private set; }

		/// <summary>
		/// Determine whether currently doing work
		/// </summary>
		public bool IsBusy
		{
			get
			{
				return worker.IsBusy;
			}
		}

		public bool CancellationPending
		{
			get
			{
				return worker.CancellationPending;
			}
		}

		public string ProgressInfo
		{
			get
			{
				return lblProgressInfo.Text;
			}
			set
			{
				lblProgressInfo.Text = value;
			}
		}
		#endregion Properties

		#region methods

		public void CancelAsync()
		{
			worker.CancelAsync();
		}

		/// <summary>
		/// Will cause worker thread to begin doing its work
		/// </summary>
		public void RunWorkerAsync()
		{
			worker.RunWorkerAsync();
		}

		/// <summary>
		/// Report to form progress
		/// </summary>
		/// <param name="nPosition">Position of progress bar</param>
		public void ReportProgress(int nPosition)
		{
			worker.ReportProgress(nPosition);
		}


		/// <summary>
		/// Runs on the worker thread; subscribers get no DoWorkEventArgs, so cancellation must be
		/// polled through CancellationPending.
		/// </summary>
		private void worker_DoWork(object sender, DoWorkEventArgs e)
		{
			if(DoWork != null)
			{
				DoWork();
			}
		}

		private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// Value must lie within the bar's Minimum and Maximum (0 to 100 by default) or the
			// assignment throws.
			pbProgress.Value = e.ProgressPercentage;
			pbProgress.PerformStep();
		}

		/// <summary>
		/// Runs after DoWork returns or throws; the Completed subscriber sees the bar before it is
		/// reset to zero.
		/// </summary>
		private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			//resets job
			worker.CancelAsync();

			//keeps and logs a failure of the background work, so subscribers can tell it from success
			Error = e.Error;
			if(e.Error != null)
			{
				Logger.GetInstance().LogExceptionInfo(e.Error);
			}

			//notify subcriber that we are done
			if(Completed != null)
			{
				Completed();
			}

			//reset progress bar
			pbProgress.Value = 0;
		}

		#endregion
		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(N49Progress));
			this.lblProgressInfo = new System.Windows.Forms.Label();
			this.pbProgress = new System.Windows.Forms.ProgressBar();
			this.worker = new System.ComponentModel.BackgroundWorker();
			this.SuspendLayout();
			// 
			// lblProgressInfo
			// 
			this.lblProgressInfo.AutoSize = true;
			this.lblProgressInfo.Location = new System.Drawing.Point(16, 8);
			this.lblProgressInfo.Name = "lblProgressInfo";
			this.lblProgressInfo.Size = new System.Drawing.Size(0, 13);
			this.lblProgressInfo.TabIndex = 0;
			// 
			// pbProgress
			// 
			this.pbProgress.Location = new System.Drawing.Point(15, 27);
			this.pbProgress.Name = "pbProgress";
			this.pbProgress.Size = new System.Drawing.Size(271, 18);
			this.pbProgress.TabIndex = 1;
			// 
			// worker
			// 
			this.worker.WorkerReportsProgress = true;
			this.worker.WorkerSupportsCancellation = true;
			this.worker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.worker_DoWork);
			this.worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.worker_RunWorkerCompleted);
			this.worker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.worker_ProgressChanged);
			// 
			// Progress
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(297, 60);
			this.ControlBox = false;
			this.Controls.Add(this.pbProgress);
			this.Controls.Add(this.lblProgressInfo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Progress";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Veltato";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
