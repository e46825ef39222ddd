/*
 * Loads owner details once, on first use of Current, and then returns them read-only. A single
 * registry string is cut into fixed-width fields, with trailing null characters trimmed from each.
 * A separate registry value supplies the notes.
 */
using System;
using System.Text;

using ObleVia;

namespace ObleVia.Farkle
{
	public class OwnerInformation
	{
		private string name = "";
		private string company = "";
		private string address = "";
		private string telephone = "";
		private string email = "";
		private string notes = "";


		private static OwnerInformation instance;
		public static OwnerInformation Current
		{
			get
			{
				if(instance == null)
				{
					instance = new OwnerInformation();
				}
				return instance;
			}
		}

		protected OwnerInformation()
		{
			// Load the owner info
			string byteString = Registry.GetString(Registry.RootKey.CurrentUser, @"\ControlPanel\Owner", "Owner");
			if(byteString.Length > 0)
			{
				// Fields sit at fixed offsets: name 0–35, company 36–71, address 72–257, telephone
				// 258–279, and email from 280 to the end.
				this.name = byteString.Substring(0, 36).TrimEnd(new char[] {'\0'});
				// Anything after the first null left inside the name is dropped; e.g. "ab\0cd\0\0"
				// trims to "ab\0cd" and then to "ab".
				if(name.IndexOf('\0') != -1)
				{
					name = name.Substring(0, name.IndexOf('\0'));
				}
				this.company = byteString.Substring(36, 36).TrimEnd(new char[] {'\0'});
				this.address = byteString.Substring(72, 186).TrimEnd(new char[] {'\0'});
				this.telephone = byteString.Substring(258, 22).TrimEnd(new char[] {'\0'});
				this.email = byteString.Substring(280).TrimEnd(new char[] {'\0'});
			}
			// Notes are read even when the owner string is empty.
			this.notes = Registry.GetString(Registry.RootKey.CurrentUser, @"\ControlPanel\Owner", "Notes");
		}

		public string Name
		{
			get
			{
				return name;
			}
		}

		public string Company
		{
			get
			{
				return company;
			}
		}

		public string Address
		{
			get
			{
				return address;
			}
		}

		public string Telephone
		{
			get
			{
				return telephone;
			}
		}

		public string Email
		{
			get
			{
				return email;
			}
		}

		public string Notes
		{
			get
			{
				return notes;
			}
		}
	}
}
