/*
 * Shows a fixed dialog with an error icon, a status message and a read-only box of crash dump text
 * that can be expanded and collapsed. The constructor builds the status text from the response and
 * info, adjusts the layout, and records the form height. The show and hide handlers resize the
 * form from that recorded height and swap which of the two buttons is visible.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace BelbeTia.Core
{
	/// <summary>
	/// Dialog that reports a crash, with expandable crash details.
	/// </summary>
	public class CrashNotifyForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// The form height once constructor layout is done; both handlers size from it, so repeated
        /// toggling never adds up growth.
        /// </summary>
        int originalHeight;

		private System.Windows.Forms.PictureBox pictureBoxCrash;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonShowDetails;
		private System.Windows.Forms.RichTextBox richTextBoxCrashDetails;
		private System.Windows.Forms.Button buttonHideDetails;
		private System.Windows.Forms.RichTextBox richTextBoxStatus;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CrashNotifyForm(string response, string info, string dump)
		{
            string msgToDisplay = response;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            if(!Util.IsEmpty(info))
            {
                // When info is present, the status box grows by 40 and the controls below move
                // down by 40, so they stay clear of it. The form grows by the same 40; for
                // example, a height of 300 becomes 340.
                richTextBoxStatus.SetBounds(0,0,0, richTextBoxStatus.Height + 40, BoundsSpecified.Height);
                buttonShowDetails.SetBounds(0, buttonShowDetails.Top + 40, 0, 0, BoundsSpecified.Y);
                richTextBoxCrashDetails.SetBounds(0, richTextBoxCrashDetails.Top + 40, 0, 0, BoundsSpecified.Y);
                this.SetBounds(0,0,0,this.Bounds.Height + 40, BoundsSpecified.Height);
                // A null response leaves info alone as the message; otherwise a blank line
                // separates the two.
                if(msgToDisplay != null)
                    msgToDisplay = msgToDisplay + System.Environment.NewLine + System.Environment.NewLine + info;
                else
                    msgToDisplay = info;
            }

            // Must run after the shift above, so the hide button takes the shifted spot.
            buttonHideDetails.Location = buttonShowDetails.Location;

			pictureBoxCrash.Image = SystemIcons.Error.ToBitmap();
			richTextBoxStatus.Text = msgToDisplay;
			richTextBoxCrashDetails.Text = dump;
            originalHeight = this.Bounds.Height;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CrashNotifyForm));
			this.pictureBoxCrash = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.buttonShowDetails = new System.Windows.Forms.Button();
			this.richTextBoxCrashDetails = new System.Windows.Forms.RichTextBox();
			this.buttonHideDetails = new System.Windows.Forms.Button();
			this.richTextBoxStatus = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();
			// 
			// pictureBoxCrash
			// 
			this.pictureBoxCrash.AccessibleDescription = resources.GetString("pictureBoxCrash.AccessibleDescription");
			this.pictureBoxCrash.AccessibleName = resources.GetString("pictureBoxCrash.AccessibleName");
			this.pictureBoxCrash.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("pictureBoxCrash.Anchor")));
			this.pictureBoxCrash.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureBoxCrash.BackgroundImage")));
			this.pictureBoxCrash.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("pictureBoxCrash.Dock")));
			this.pictureBoxCrash.Enabled = ((bool)(resources.GetObject("pictureBoxCrash.Enabled")));
			this.pictureBoxCrash.Font = ((System.Drawing.Font)(resources.GetObject("pictureBoxCrash.Font")));
			this.pictureBoxCrash.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxCrash.Image")));
			this.pictureBoxCrash.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("pictureBoxCrash.ImeMode")));
			this.pictureBoxCrash.Location = ((System.Drawing.Point)(resources.GetObject("pictureBoxCrash.Location")));
			this.pictureBoxCrash.Name = "pictureBoxCrash";
			this.pictureBoxCrash.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("pictureBoxCrash.RightToLeft")));
			this.pictureBoxCrash.Size = ((System.Drawing.Size)(resources.GetObject("pictureBoxCrash.Size")));
			this.pictureBoxCrash.SizeMode = ((System.Windows.Forms.PictureBoxSizeMode)(resources.GetObject("pictureBoxCrash.SizeMode")));
			this.pictureBoxCrash.TabIndex = ((int)(resources.GetObject("pictureBoxCrash.TabIndex")));
			this.pictureBoxCrash.TabStop = false;
			this.pictureBoxCrash.Text = resources.GetString("pictureBoxCrash.Text");
			this.pictureBoxCrash.Visible = ((bool)(resources.GetObject("pictureBoxCrash.Visible")));
			// 
			// label1
			// 
			this.label1.AccessibleDescription = resources.GetString("label1.AccessibleDescription");
			this.label1.AccessibleName = resources.GetString("label1.AccessibleName");
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("label1.Anchor")));
			this.label1.AutoSize = ((bool)(resources.GetObject("label1.AutoSize")));
			this.label1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("label1.Dock")));
			this.label1.Enabled = ((bool)(resources.GetObject("label1.Enabled")));
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Font = ((System.Drawing.Font)(resources.GetObject("label1.Font")));
			this.label1.Image = ((System.Drawing.Image)(resources.GetObject("label1.Image")));
			this.label1.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label1.ImageAlign")));
			this.label1.ImageIndex = ((int)(resources.GetObject("label1.ImageIndex")));
			this.label1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("label1.ImeMode")));
			this.label1.Location = ((System.Drawing.Point)(resources.GetObject("label1.Location")));
			this.label1.Name = "label1";
			this.label1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("label1.RightToLeft")));
			this.label1.Size = ((System.Drawing.Size)(resources.GetObject("label1.Size")));
			this.label1.TabIndex = ((int)(resources.GetObject("label1.TabIndex")));
			this.label1.Text = resources.GetString("label1.Text");
			this.label1.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label1.TextAlign")));
			this.label1.Visible = ((bool)(resources.GetObject("label1.Visible")));
			// 
			// buttonShowDetails
			// 
			this.buttonShowDetails.AccessibleDescription = resources.GetString("buttonShowDetails.AccessibleDescription");
			this.buttonShowDetails.AccessibleName = resources.GetString("buttonShowDetails.AccessibleName");
			this.buttonShowDetails.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonShowDetails.Anchor")));
			this.buttonShowDetails.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonShowDetails.BackgroundImage")));
			this.buttonShowDetails.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonShowDetails.Dock")));
			this.buttonShowDetails.Enabled = ((bool)(resources.GetObject("buttonShowDetails.Enabled")));
			this.buttonShowDetails.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonShowDetails.FlatStyle")));
			this.buttonShowDetails.Font = ((System.Drawing.Font)(resources.GetObject("buttonShowDetails.Font")));
			this.buttonShowDetails.Image = ((System.Drawing.Image)(resources.GetObject("buttonShowDetails.Image")));
			this.buttonShowDetails.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonShowDetails.ImageAlign")));
			this.buttonShowDetails.ImageIndex = ((int)(resources.GetObject("buttonShowDetails.ImageIndex")));
			this.buttonShowDetails.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonShowDetails.ImeMode")));
			this.buttonShowDetails.Location = ((System.Drawing.Point)(resources.GetObject("buttonShowDetails.Location")));
			this.buttonShowDetails.Name = "buttonShowDetails";
			this.buttonShowDetails.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonShowDetails.RightToLeft")));
			this.buttonShowDetails.Size = ((System.Drawing.Size)(resources.GetObject("buttonShowDetails.Size")));
			this.buttonShowDetails.TabIndex = ((int)(resources.GetObject("buttonShowDetails.TabIndex")));
			this.buttonShowDetails.Text = resources.GetString("buttonShowDetails.Text");
			this.buttonShowDetails.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonShowDetails.TextAlign")));
			this.buttonShowDetails.Visible = ((bool)(resources.GetObject("buttonShowDetails.Visible")));
			this.buttonShowDetails.Click += new System.EventHandler(this.buttonShowDetails_Click);
			// 
			// richTextBoxCrashDetails
			// 
			this.richTextBoxCrashDetails.AccessibleDescription = resources.GetString("richTextBoxCrashDetails.AccessibleDescription");
			this.richTextBoxCrashDetails.AccessibleName = resources.GetString("richTextBoxCrashDetails.AccessibleName");
			this.richTextBoxCrashDetails.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("richTextBoxCrashDetails.Anchor")));
			this.richTextBoxCrashDetails.AutoSize = ((bool)(resources.GetObject("richTextBoxCrashDetails.AutoSize")));
			this.richTextBoxCrashDetails.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("richTextBoxCrashDetails.BackgroundImage")));
			this.richTextBoxCrashDetails.BulletIndent = ((int)(resources.GetObject("richTextBoxCrashDetails.BulletIndent")));
			this.richTextBoxCrashDetails.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("richTextBoxCrashDetails.Dock")));
			this.richTextBoxCrashDetails.Enabled = ((bool)(resources.GetObject("richTextBoxCrashDetails.Enabled")));
			this.richTextBoxCrashDetails.Font = ((System.Drawing.Font)(resources.GetObject("richTextBoxCrashDetails.Font")));
			this.richTextBoxCrashDetails.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("richTextBoxCrashDetails.ImeMode")));
			this.richTextBoxCrashDetails.Location = ((System.Drawing.Point)(resources.GetObject("richTextBoxCrashDetails.Location")));
			this.richTextBoxCrashDetails.MaxLength = ((int)(resources.GetObject("richTextBoxCrashDetails.MaxLength")));
			this.richTextBoxCrashDetails.Multiline = ((bool)(resources.GetObject("richTextBoxCrashDetails.Multiline")));
			this.richTextBoxCrashDetails.Name = "richTextBoxCrashDetails";
			this.richTextBoxCrashDetails.ReadOnly = true;
			this.richTextBoxCrashDetails.RightMargin = ((int)(resources.GetObject("richTextBoxCrashDetails.RightMargin")));
			this.richTextBoxCrashDetails.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("richTextBoxCrashDetails.RightToLeft")));
			this.richTextBoxCrashDetails.ScrollBars = ((System.Windows.Forms.RichTextBoxScrollBars)(resources.GetObject("richTextBoxCrashDetails.ScrollBars")));
			this.richTextBoxCrashDetails.Size = ((System.Drawing.Size)(resources.GetObject("richTextBoxCrashDetails.Size")));
			this.richTextBoxCrashDetails.TabIndex = ((int)(resources.GetObject("richTextBoxCrashDetails.TabIndex")));
			this.richTextBoxCrashDetails.Text = resources.GetString("richTextBoxCrashDetails.Text");
			this.richTextBoxCrashDetails.Visible = ((bool)(resources.GetObject("richTextBoxCrashDetails.Visible")));
			this.richTextBoxCrashDetails.WordWrap = ((bool)(resources.GetObject("richTextBoxCrashDetails.WordWrap")));
			this.richTextBoxCrashDetails.ZoomFactor = ((System.Single)(resources.GetObject("richTextBoxCrashDetails.ZoomFactor")));
			// 
			// buttonHideDetails
			// 
			this.buttonHideDetails.AccessibleDescription = resources.GetString("buttonHideDetails.AccessibleDescription");
			this.buttonHideDetails.AccessibleName = resources.GetString("buttonHideDetails.AccessibleName");
			this.buttonHideDetails.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonHideDetails.Anchor")));
			this.buttonHideDetails.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonHideDetails.BackgroundImage")));
			this.buttonHideDetails.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonHideDetails.Dock")));
			this.buttonHideDetails.Enabled = ((bool)(resources.GetObject("buttonHideDetails.Enabled")));
			this.buttonHideDetails.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonHideDetails.FlatStyle")));
			this.buttonHideDetails.Font = ((System.Drawing.Font)(resources.GetObject("buttonHideDetails.Font")));
			this.buttonHideDetails.Image = ((System.Drawing.Image)(resources.GetObject("buttonHideDetails.Image")));
			this.buttonHideDetails.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonHideDetails.ImageAlign")));
			this.buttonHideDetails.ImageIndex = ((int)(resources.GetObject("buttonHideDetails.ImageIndex")));
			this.buttonHideDetails.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonHideDetails.ImeMode")));
			this.buttonHideDetails.Location = ((System.Drawing.Point)(resources.GetObject("buttonHideDetails.Location")));
			this.buttonHideDetails.Name = "buttonHideDetails";
			this.buttonHideDetails.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonHideDetails.RightToLeft")));
			this.buttonHideDetails.Size = ((System.Drawing.Size)(resources.GetObject("buttonHideDetails.Size")));
			this.buttonHideDetails.TabIndex = ((int)(resources.GetObject("buttonHideDetails.TabIndex")));
			this.buttonHideDetails.Text = resources.GetString("buttonHideDetails.Text");
			this.buttonHideDetails.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonHideDetails.TextAlign")));
			this.buttonHideDetails.Visible = ((bool)(resources.GetObject("buttonHideDetails.Visible")));
			this.buttonHideDetails.Click += new System.EventHandler(this.buttonHideDetails_Click);
			// 
			// richTextBoxStatus
			// 
			this.richTextBoxStatus.AccessibleDescription = resources.GetString("richTextBoxStatus.AccessibleDescription");
			this.richTextBoxStatus.AccessibleName = resources.GetString("richTextBoxStatus.AccessibleName");
			this.richTextBoxStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("richTextBoxStatus.Anchor")));
			this.richTextBoxStatus.AutoSize = ((bool)(resources.GetObject("richTextBoxStatus.AutoSize")));
			this.richTextBoxStatus.BackColor = System.Drawing.SystemColors.Control;
			this.richTextBoxStatus.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("richTextBoxStatus.BackgroundImage")));
			this.richTextBoxStatus.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.richTextBoxStatus.BulletIndent = ((int)(resources.GetObject("richTextBoxStatus.BulletIndent")));
			this.richTextBoxStatus.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("richTextBoxStatus.Dock")));
			this.richTextBoxStatus.Enabled = ((bool)(resources.GetObject("richTextBoxStatus.Enabled")));
			this.richTextBoxStatus.Font = ((System.Drawing.Font)(resources.GetObject("richTextBoxStatus.Font")));
			this.richTextBoxStatus.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("richTextBoxStatus.ImeMode")));
			this.richTextBoxStatus.Location = ((System.Drawing.Point)(resources.GetObject("richTextBoxStatus.Location")));
			this.richTextBoxStatus.MaxLength = ((int)(resources.GetObject("richTextBoxStatus.MaxLength")));
			this.richTextBoxStatus.Multiline = ((bool)(resources.GetObject("richTextBoxStatus.Multiline")));
			this.richTextBoxStatus.Name = "richTextBoxStatus";
			this.richTextBoxStatus.ReadOnly = true;
			this.richTextBoxStatus.RightMargin = ((int)(resources.GetObject("richTextBoxStatus.RightMargin")));
			this.richTextBoxStatus.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("richTextBoxStatus.RightToLeft")));
			this.richTextBoxStatus.ScrollBars = ((System.Windows.Forms.RichTextBoxScrollBars)(resources.GetObject("richTextBoxStatus.ScrollBars")));
			this.richTextBoxStatus.Size = ((System.Drawing.Size)(resources.GetObject("richTextBoxStatus.Size")));
			this.richTextBoxStatus.TabIndex = ((int)(resources.GetObject("richTextBoxStatus.TabIndex")));
			this.richTextBoxStatus.Text = resources.GetString("richTextBoxStatus.Text");
			this.richTextBoxStatus.Visible = ((bool)(resources.GetObject("richTextBoxStatus.Visible")));
			this.richTextBoxStatus.WordWrap = ((bool)(resources.GetObject("richTextBoxStatus.WordWrap")));
			this.richTextBoxStatus.ZoomFactor = ((System.Single)(resources.GetObject("richTextBoxStatus.ZoomFactor")));
			// 
			// CrashNotifyForm
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.richTextBoxStatus);
			this.Controls.Add(this.buttonHideDetails);
			this.Controls.Add(this.richTextBoxCrashDetails);
			this.Controls.Add(this.buttonShowDetails);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBoxCrash);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximizeBox = false;
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "CrashNotifyForm";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.ShowInTaskbar = false;
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			this.ResumeLayout(false);

		}
		#endregion

		private void buttonShowDetails_Click(object sender, System.EventArgs e)
		{		
            this.SetBounds(0, 0, 0, originalHeight + 400, BoundsSpecified.Height);
            // Fills the details box down to 5 pixels above the client bottom: client height 500
            // and top 200 give 295.
            richTextBoxCrashDetails.SetBounds(0,0,0, ClientSize.Height - richTextBoxCrashDetails.Top - 5, BoundsSpecified.Height);

			richTextBoxCrashDetails.Visible = true;
            buttonHideDetails.Visible = true;
            buttonShowDetails.Visible = false;
		}

		private void buttonHideDetails_Click(object sender, System.EventArgs e)
		{
            this.SetBounds(0, 0, 0, originalHeight, BoundsSpecified.Height);
            richTextBoxCrashDetails.Visible = false;
			buttonHideDetails.Visible = false;
            buttonShowDetails.Visible = true;            
		}
	}
}
