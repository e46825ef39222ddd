/*
 * Fills in an About dialog when it loads rather than in the designer. The text gets the version
 * string from the current configuration, and a themed image is rendered onto a bitmap that the
 * form owns and the picture box shows. The OK menu item ends the dialog, and Dispose detaches and
 * frees that bitmap before the base cleanup runs.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ObleVia.Farkle {
	/// <summary>
	/// Summary description for AboutForm.
	/// </summary>
	public class AboutForm : System.Windows.Forms.Form {
		#region Private Variables
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem MENU_OK;
		#endregion

		#region Private Data
		/// <summary>
		/// Created in the Load handler and owned by this form; it stays null until Load runs, which
		/// is why Dispose checks it.
		/// </summary>
		private System.Drawing.Bitmap farkledBmp;
		#endregion

		#region Construction
		/// <summary>
		/// AboutForm constructor
		/// </summary>
		public AboutForm() {
			// Required for Windows Form Designer support.
			InitializeComponent();
		}
		#endregion

		#region Destruction
		protected override void Dispose(bool disposing) {
			// Remove any images
			if (farkledBmp != null) {
				// Detach the image before disposing it so the picture box never holds a freed
				// bitmap.
				pictureBox1.Image = null;
				farkledBmp.Dispose();
				farkledBmp = null;
			}

			// Remove our designer components etc.
			base.Dispose(disposing);
		}
		#endregion

		#region Windows Form Designer Generated Code
		/// <summary>
		/// A simple component initializer created by the designer.
		/// </summary>
		private void InitializeComponent() {
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.MENU_OK = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(20, -32);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(200, 152);
			// 
			// textBox1
			// 
			this.textBox1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
			this.textBox1.Location = new System.Drawing.Point(8, 87);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.Size = new System.Drawing.Size(224, 90);
			this.textBox1.TabIndex = 0;
			this.textBox1.Text = "Farkle";
			this.textBox1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.MENU_OK);
			// 
			// MENU_OK
			// 
			this.MENU_OK.Text = "OK";
			this.MENU_OK.Click += new System.EventHandler(this.MENU_OK_Click);
			// 
			// AboutForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.LimeGreen;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.pictureBox1);
			this.Menu = this.mainMenu1;
			this.Name = "AboutForm";
			this.Text = "About Farkle";
			this.Load += new System.EventHandler(this.AboutForm_Load);
			this.ResumeLayout(false);
		}
		#endregion

		#region Events
		/// <summary>
		/// Receive the Load event, updating the About Text.
		/// </summary>
		private void AboutForm_Load(object sender, System.EventArgs e) {
			this.textBox1.Text = "Farkle, Version " + Configuration.Current.versionString + "\r\n" + "\r\n" + "Copyright (c) 2006-2009, " +
				"Sample Studio." + "\r\n" + "All rights reserved." + "\r\n" + "\r\n" + "http://www.samplestudio.example/";

			EgImage image = new EgImage(FarkleTheme.Current.GetImage("Farkled"), Color.FromArgb(255, 0, 0xFF));
			farkledBmp = new Bitmap(image.Width, image.Height);
			using (Graphics g = Graphics.FromImage(farkledBmp))
			using (SolidBrush backBrush = new SolidBrush(BackColor)) {
				// Painting the form's back color first means any pixels the image leaves untouched
				// match the form behind the picture box.
				g.FillRectangle(backBrush, 0, 0, image.Width, image.Height);
				image.Render(g, 0, 0);
			}
			this.pictureBox1.Image = farkledBmp;
		}

		private void MENU_OK_Click(object sender, System.EventArgs e) {
			// Setting DialogResult reports OK to whoever called ShowDialog.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
		#endregion
	}
}
