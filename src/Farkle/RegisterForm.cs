/*
 * Shows the owner name and registration key, and lets an unregistered copy validate a new key
 * against the shared configuration. The OK menu and any close without a dialog result both go
 * through CommitChanges. CommitChanges saves only when the key is accepted, and otherwise restores
 * the old key. Cancel clears and saves an empty key if the copy is still unregistered.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;

namespace ObleVia.Farkle
{
	public class RegisterForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox OWNER_NAME;
		private System.Windows.Forms.TextBox REGISTRATION_KEY;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label REGISTERED_LABEL;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem MENU_OK;
		private System.Windows.Forms.LinkLabel RegHelpLink;
		private System.Windows.Forms.MenuItem MENU_CANCEL;

		public RegisterForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.OWNER_NAME = new System.Windows.Forms.TextBox();
			this.REGISTRATION_KEY = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.REGISTERED_LABEL = new System.Windows.Forms.Label();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.MENU_OK = new System.Windows.Forms.MenuItem();
			this.MENU_CANCEL = new System.Windows.Forms.MenuItem();
			this.RegHelpLink = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// OWNER_NAME
			// 
			this.OWNER_NAME.Location = new System.Drawing.Point(40, 80);
			this.OWNER_NAME.Name = "OWNER_NAME";
			this.OWNER_NAME.ReadOnly = true;
			this.OWNER_NAME.TabIndex = 3;
			this.OWNER_NAME.Size = new System.Drawing.Size(160, 21);
			// 
			// REGISTRATION_KEY
			// 
			this.REGISTRATION_KEY.Location = new System.Drawing.Point(40, 136);
			this.REGISTRATION_KEY.Name = "REGISTRATION_KEY";
			this.REGISTRATION_KEY.TabIndex = 4;
			this.REGISTRATION_KEY.Size = new System.Drawing.Size(160, 21);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(40, 56);
			this.label1.Name = "label1";
			this.label1.Text = "Owner Name";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.label1.Size = new System.Drawing.Size(160, 20);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(40, 112);
			this.label2.Name = "label2";
			this.label2.Text = "Registration Key";
			this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.label2.Size = new System.Drawing.Size(160, 20);
			// 
			// REGISTERED_LABEL
			// 
			this.REGISTERED_LABEL.Location = new System.Drawing.Point(16, 16);
			this.REGISTERED_LABEL.Name = "REGISTERED_LABEL";
			this.REGISTERED_LABEL.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.REGISTERED_LABEL.Size = new System.Drawing.Size(208, 24);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.MENU_OK);
			this.mainMenu1.MenuItems.Add(this.MENU_CANCEL);
			// 
			// MENU_OK
			// 
			this.MENU_OK.Text = "OK";
			this.MENU_OK.Click += new System.EventHandler(this.MENU_OK_Click);
			// 
			// MENU_CANCEL
			// 
			this.MENU_CANCEL.Text = "Cancel";
			this.MENU_CANCEL.Click += new System.EventHandler(this.MENU_CANCEL_Click);
			// 
			// RegHelpLink
			// 
			this.RegHelpLink.Location = new System.Drawing.Point(40, 160);
			this.RegHelpLink.Name = "RegHelpLink";
			this.RegHelpLink.Text = "How do I register?";
			this.RegHelpLink.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.RegHelpLink.TabIndex = 6;
			this.RegHelpLink.Size = new System.Drawing.Size(160, 20);
			this.RegHelpLink.Click += new System.EventHandler(this.RegHelpLink_Click);
			// 
			// RegisterForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.RegHelpLink);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.REGISTERED_LABEL);
			this.Controls.Add(this.OWNER_NAME);
			this.Controls.Add(this.REGISTRATION_KEY);
			this.Menu = this.mainMenu1;
			this.Name = "RegisterForm";
			this.Text = "Register Farkle";
			this.Load += new System.EventHandler(this.RegisterForm_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.RegisterForm_Closing);
			this.ResumeLayout(false);
		}
		#endregion

		private void CommitChanges()
		{
			// An already registered copy or a blank key has nothing to validate, so the dialog
			// just closes with OK.
			if ( Configuration.Current.registered || REGISTRATION_KEY.Text.Trim().Length == 0 )
			{
				this.DialogResult = DialogResult.OK;
				this.Close();
				return;
			}

			// Kept so that a rejected key is not left in the configuration.
			string originalKey = Configuration.Current.registrationKey;

			// The candidate key is put into the configuration before the check, and registered is
			// read afterwards for the result.
			Configuration.Current.registrationKey = REGISTRATION_KEY.Text;
			Configuration.Current.CheckRegistration();

			if ( Configuration.Current.registered )
			{
				MessageBox.Show("Thank you for registering!", "Registration", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
				Configuration.Current.Save();

				this.DialogResult = DialogResult.OK;
				this.Close();
			}
			else
			{
				// On failure DialogResult stays unset, so a close attempt in progress is cancelled
				// by RegisterForm_Closing.
				Configuration.Current.registrationKey = originalKey;
				MessageBox.Show("Unable to validate registration key.", "Registration", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
			}
		}

		private void CancelChanges()
		{
			// Cancelling while unregistered wipes any stored key.
			if ( !Configuration.Current.registered )
			{
				Configuration.Current.registrationKey = "";
				Configuration.Current.Save();
			}

			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void RegisterForm_Load(object sender, System.EventArgs e)
		{
			OWNER_NAME.Text = OwnerInformation.Current.Name;
			REGISTRATION_KEY.Text = Configuration.Current.registrationKey;

			if ( Configuration.Current.registered )
			{
				REGISTERED_LABEL.Text = "This copy has been registered.";
				// Once registered, the key is locked and the help link is hidden.
				REGISTRATION_KEY.ReadOnly = true;
				RegHelpLink.Visible = false;
			}
			else
			{
				REGISTERED_LABEL.Text = "This copy is unregistered.";
				REGISTRATION_KEY.ReadOnly = false;
			}
		}

		private void RegisterForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// None means the form is closing without OK or Cancel, so this is treated as an OK.
			if ( this.DialogResult == DialogResult.None )
			{
				this.CommitChanges();

				// A rejected key keeps the form open.
				if ( this.DialogResult == DialogResult.None )
					e.Cancel = true;
			}
		}

		private void MENU_OK_Click(object sender, System.EventArgs e)
		{
			this.CommitChanges();
		}

		private void MENU_CANCEL_Click(object sender, System.EventArgs e)
		{
			this.CancelChanges();
		}

		private void RegHelpLink_Click(object sender, System.EventArgs e)
		{
			string path = Utility.GetAssemblyPath(System.Reflection.Assembly.GetExecutingAssembly());
			Utility.CreateProcess("\\windows\\iexplore.exe", Path.Combine(path, "FarkleHelp.htm#RegisteringFarkle"));
		}
	}
}
