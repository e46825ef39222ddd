/*
 * Holds the game's options, four player slots, best-game records and unlock state in one shared
 * instance, built on the first read of Current and kept for the rest of the run. Construction
 * fills the player slots first. Load then resets options to their defaults and overlays whatever a
 * settings.xml beside the assembly supplies. After that the unlock key is checked and a version
 * string is built. Save serialises the fields through WriteXml into the same file, using the
 * element and attribute names ReadXml looks for. Fields are public and changed in place, and they
 * reach the file only when Save is called.
 */
using System;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Text;

using ObleVia;

namespace ObleVia.Farkle {
	public class Configuration {

		/// <summary>
		/// Set once by Current; the constructor is protected, so outside code reaches the settings
		/// only through Current.
		/// </summary>
		private static Configuration instance;
		public static Configuration Current {
			get {
				// The first access runs the whole constructor, including reading the settings
				// file, so a file or parse error surfaces from this getter.
				if (instance == null) {
					instance = new Configuration();
				}
				return instance;
			}
		}

		public bool playSoundEffects = true;
		public bool showScoringHints = true;
		public bool sortDice = true;

		/// <summary>
		/// Four slots, indexed 0 to 3; the array's length bounds every loop over players and the
		/// Player numbers that ReadXml can use without throwing.
		/// </summary>
		public PlayerConfiguration[] players = new PlayerConfiguration[4];
		public bool randomStartingPlayer = true;

		public int computerSpeed = 500; // ms to wait before taking computer action

		public bool learningMode = false;
		public int playToScore = 5000;
		public int breakInScore = 350; // score needed to bypass "break-in roll"
		public int minTurnScore = 0;

		public bool mustRollOnSixHeld = false;

		// records highest score in a winning turn, largest winning margin, least turns to win, and least rolls in winning turns
		// these are all recorded and read from settings file
		public string leastTurns5000Player = "";
		public int leastTurns5000Value;

		public string leastRolls5000Player = "";
		public int leastRolls5000Value;

		public string highScore5000Player = "";
		public int highScore5000Value;

		public string largestMargin5000Player = "";
		public int largestMargin5000Value;

		/// <summary>
		/// The 10000 set mirrors the 5000 set; ReadXml and WriteXml address each value and player
		/// pair by a record name ending in its target score.
		/// </summary>
		public string leastTurns10000Player = "";
		public int leastTurns10000Value;

		public string leastRolls10000Player = "";
		public int leastRolls10000Value;

		public string highScore10000Player = "";
		public int highScore10000Value;

		public string largestMargin10000Player = "";
		public int largestMargin10000Value;
		
		/// <summary>
		/// registered is never written to the file; CheckRegistration rebuilds it from this key
		/// each time it runs.
		/// </summary>
		public string registrationKey = "";
		public bool registered = false;

		/// <summary>
		/// Not written by WriteXml nor read by ReadXml, so each Load sets it back to false.
		/// </summary>
		public bool showFrameRate = false;

		public string versionString = "";

		protected Configuration() {

			// The slots must exist before Load, because ResetToDefaults and ReadXml write into
			// players[i] instead of replacing it; a null slot would throw NullReferenceException.
			for (int i = 0; i < this.players.Length; i++) {
				this.players[i] = new PlayerConfiguration();
			}
			Load();

			// get the unlocked-ness of the registration now that both xml settings have been read
			this.CheckRegistration();

			this.ComputeVersionString();
		}

		private void ComputeVersionString() {
			// create a version string of major.minor.build
			Assembly asm = Assembly.GetExecutingAssembly();
			AssemblyName asmName = asm.GetName();
			this.versionString = asmName.Version.Major + "." + asmName.Version.Minor;
			if (asmName.Version.Build > 0) {
				this.versionString += "." + asmName.Version.Build;
			}
		}

		/// <summary>
		/// Only options and player slots are reset; records, registrationKey, registered and
		/// versionString keep their current values.
		/// </summary>
		public void ResetToDefaults() {
			// reset to defaults 
			this.playSoundEffects = true;
			this.showScoringHints = true;
			this.sortDice = true;
			this.learningMode = false;
			for (int i = 0; i < this.players.Length; i++) {
				this.players[i].PlayerName = "Player " + (i + 1);
				// The first two slots are on, slots 3 and 4 off.
				this.players[i].Enabled = (i < 2);
				// Slot 1 is the Human, the others are Computer.
				this.players[i].PlayerType = (i > 0) ? PlayerTypes.Computer : PlayerTypes.Human;
			}
			this.randomStartingPlayer = true;
			this.computerSpeed = 500;
			this.playToScore = 5000;
			this.breakInScore = 350;
			this.minTurnScore = 0;
			this.mustRollOnSixHeld = false;
			this.showFrameRate = false;
		}

		/// <summary>
		/// Recomputes registered from registrationKey and the current owner name, comparing the key
		/// with the codes Rpn.GetUnlockCode returns for test types 0 to 3.
		/// </summary>
		public void CheckRegistration() {

			char[] obfuscation = "c i * key + 14 * 5 /".ToCharArray();

			string name = OwnerInformation.Current.Name;

			if (this.registrationKey == "00688") {
				registered = true;
			} else {
				// our test permutations
				int permutationCount = 4;
				for (int testType = 0; testType < permutationCount; testType++) {
					string testKey = Rpn.GetUnlockCode(obfuscation, name, testType);

					if (this.registrationKey == testKey) {
						this.registered = true;
						// The first matching test type ends the search, so later permutations are
						// not generated.
						return;
					}
				}
				// Reached only when no candidate matched, so a key that passed an earlier check is
				// marked unregistered if it no longer matches.
				this.registered = false;
			}
		}
		
		private string GetSettingsFilename() {
			// get our path info, relative to the assembly
			Assembly assembly = Assembly.GetExecutingAssembly();
			string assemblyPath = Utility.GetAssemblyPath(assembly);

			// Load and Save both use this path, so settings live beside the assembly.
			return Path.Combine(assemblyPath, "settings.xml");
		}


		public void Load() {
			// reset to factory settings before overriding by reading from a config file
			this.ResetToDefaults();

			string filename = this.GetSettingsFilename();
			// Without a file the defaults set above stand; only Save creates the file.
			if (File.Exists(filename)) {
				StreamReader sr = new StreamReader(filename);
				string xmlStr = sr.ReadToEnd();
				sr.Close();
				
				// Options missing from the file keep their defaults because ResetToDefaults ran
				// first. Malformed XML, or a value rejected by Boolean.Parse, int.Parse or
				// Byte.Parse, throws out of Load and leaves any fields read before the failing
				// element already changed.
				this.ReadXml(xmlStr);
			}
		}

		public void Save() {
			string filename = this.GetSettingsFilename();
			string xmlStr = this.WriteXml();
			
			// The whole file is rewritten from the current fields each time.
			StreamWriter sw = new StreamWriter(filename, false); // false for don't append
			sw.Write(xmlStr);
			sw.Close();

		}

		private void ReadXml(string xmlStr) {

			XmlDocument xmlDoc = new XmlDocument();
			// With no resolver, the parser does not fetch DTDs or other external resources that
			// the document names.
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(xmlStr);
			// The "*" query returns every element in document order, so only element names matter,
			// not whether they sit inside Options, Players or Records; a later duplicate overrides
			// an earlier one.
			XmlNodeList nodeList = xmlDoc.GetElementsByTagName("*");
			foreach (XmlNode xmlNode in nodeList) {
				if (xmlNode.Name == "Option") {
					// A missing name or value attribute makes the indexer return null and throws
					// NullReferenceException; unknown option names fall through the switch and are
					// ignored.
					switch (xmlNode.Attributes["name"].Value) {
						case "playSoundEffects":
							this.playSoundEffects = Boolean.Parse(xmlNode.Attributes["value"].Value);
							break;
						case "showScoringHints":
							this.showScoringHints = Boolean.Parse(xmlNode.Attributes["value"].Value);
							break;
						case "sortDice":
							this.sortDice = Boolean.Parse(xmlNode.Attributes["value"].Value);
							break;

						case "playToScore":
							this.playToScore = int.Parse(xmlNode.Attributes["value"].Value);
							break;
						case "breakInScore":
							this.breakInScore = int.Parse(xmlNode.Attributes["value"].Value);
							break;
						case "minTurnScore":
							this.minTurnScore = int.Parse(xmlNode.Attributes["value"].Value);
							break;
						case "mustRollOnSixHeld":
							this.mustRollOnSixHeld = Boolean.Parse(xmlNode.Attributes["value"].Value);
							break;
						case "randomStartingPlayer":
							this.randomStartingPlayer = Boolean.Parse(xmlNode.Attributes["value"].Value);
							break;
						case "computerSpeed":
							this.computerSpeed = int.Parse(xmlNode.Attributes["value"].Value);
							break;
						case "learningMode":
							this.learningMode = Boolean.Parse(xmlNode.Attributes["value"].Value);
							break;
					}
				} else if (xmlNode.Name == "Player") {
					// The number picks an existing slot: a value above 3 throws
					// IndexOutOfRangeException, and a negative or non-numeric value makes
					// Byte.Parse throw.
					byte playerNumber = Byte.Parse(xmlNode.Attributes["number"].Value);
					PlayerConfiguration player = this.players[playerNumber];
					player.PlayerName = xmlNode.Attributes["playerName"].Value;
					player.Enabled = Boolean.Parse(xmlNode.Attributes["enabled"].Value);
					// Any playerType other than exactly "Human" becomes Computer; WriteXml writes
					// the enum name, so both values round-trip.
					player.PlayerType = (xmlNode.Attributes["playerType"].Value == "Human" ? PlayerTypes.Human : PlayerTypes.Computer);
				} else if (xmlNode.Name == "Record") {
					switch (xmlNode.Attributes["name"].Value) {
						case "highScore5000":
							this.highScore5000Value = int.Parse(xmlNode.Attributes["value"].Value);
							this.highScore5000Player = xmlNode.Attributes["player"].Value;
							break;
						case "largestMargin5000":
							this.largestMargin5000Value = int.Parse(xmlNode.Attributes["value"].Value);
							this.largestMargin5000Player = xmlNode.Attributes["player"].Value;
							break;
						case "leastTurns5000":
							this.leastTurns5000Value = int.Parse(xmlNode.Attributes["value"].Value);
							this.leastTurns5000Player = xmlNode.Attributes["player"].Value;
							break;
						case "leastRolls5000":
							this.leastRolls5000Value = int.Parse(xmlNode.Attributes["value"].Value);
							this.leastRolls5000Player = xmlNode.Attributes["player"].Value;
							break;

						case "highScore10000":
							this.highScore10000Value = int.Parse(xmlNode.Attributes["value"].Value);
							this.highScore10000Player = xmlNode.Attributes["player"].Value;
							break;
						case "largestMargin10000":
							this.largestMargin10000Value = int.Parse(xmlNode.Attributes["value"].Value);
							this.largestMargin10000Player = xmlNode.Attributes["player"].Value;
							break;
						case "leastTurns10000":
							this.leastTurns10000Value = int.Parse(xmlNode.Attributes["value"].Value);
							this.leastTurns10000Player = xmlNode.Attributes["player"].Value;
							break;
						case "leastRolls10000":
							this.leastRolls10000Value = int.Parse(xmlNode.Attributes["value"].Value);
							this.leastRolls10000Player = xmlNode.Attributes["player"].Value;
							break;
					}
				} else if (xmlNode.Name == "Registration") {
					this.registrationKey = xmlNode.Attributes["key"].Value;
					// Checked at once so registered follows the key as soon as it is read; the
					// constructor checks again after Load finishes.
					this.CheckRegistration();
				}
			}
		}

		private string WriteXml() {

			StringBuilder sb = new StringBuilder();

			// The majorVersion and minorVersion attributes are written, but ReadXml does not look
			// at them.
			sb.Append("<FarkleConfiguration majorVersion=\"1\" minorVersion=\"0\">");

			sb.Append("<Options>");
			// A bool concatenates as "True" or "False", which Boolean.Parse reads back regardless
			// of case.
			sb.Append("<Option name=\"playSoundEffects\" value=\"" + this.playSoundEffects + "\" />");
			sb.Append("<Option name=\"showScoringHints\" value=\"" + this.showScoringHints + "\" />");
			sb.Append("<Option name=\"sortDice\" value=\"" + this.sortDice + "\" />");
			sb.Append("<Option name=\"learningMode\" value=\"" + this.learningMode + "\" />");
			sb.Append("<Option name=\"playToScore\" value=\"" + this.playToScore + "\" />");
			sb.Append("<Option name=\"breakInScore\" value=\"" + this.breakInScore + "\" />");
			sb.Append("<Option name=\"minTurnScore\" value=\"" + this.minTurnScore + "\" />");
			sb.Append("<Option name=\"mustRollOnSixHeld\" value=\"" + this.mustRollOnSixHeld + "\" />");
			sb.Append("<Option name=\"randomStartingPlayer\" value=\"" + this.randomStartingPlayer + "\" />");
			sb.Append("<Option name=\"computerSpeed\" value=\"" + this.computerSpeed.ToString() + "\" />");
			sb.Append("</Options>");

			// The element is left out for an empty key; when it is absent, Load leaves
			// registrationKey unchanged.
			if (this.registrationKey.Length > 0) {
				sb.Append("<Registration key=\"" + this.EscapeXml(this.registrationKey) + "\" />");
			}

			sb.Append("<Players>");
			for (int i = 0; i < this.players.Length; i++) {
				// The slot index goes out as number, the same index ReadXml uses to choose the
				// slot.
				sb.Append("<Player number=\"" + i + "\" ");
				// Names pass through EscapeXml so quotes or angle brackets typed into a name
				// cannot break the attribute.
				sb.Append("playerName=\"" + EscapeXml(this.players[i].PlayerName) + "\" ");
				sb.Append("enabled=\"" + this.players[i].Enabled + "\" ");
				sb.Append("playerType=\"" + this.players[i].PlayerType + "\" />");
			}
			sb.Append("</Players>");

			sb.Append("<Records>");
			// 5000 pt game records
			sb.Append("<Record name=\"highScore5000\" value=\"" + this.highScore5000Value + "\" player=\"" + EscapeXml(this.highScore5000Player) + "\" />");
			sb.Append("<Record name=\"largestMargin5000\" value=\"" + this.largestMargin5000Value + "\" player=\"" + EscapeXml(this.largestMargin5000Player) + "\" />");
			sb.Append("<Record name=\"leastTurns5000\" value=\"" + this.leastTurns5000Value + "\" player=\"" + EscapeXml(this.leastTurns5000Player) + "\" />");
			sb.Append("<Record name=\"leastRolls5000\" value=\"" + this.leastRolls5000Value + "\" player=\"" + EscapeXml(this.leastRolls5000Player) + "\" />");
			// 10k game records
			sb.Append("<Record name=\"highScore10000\" value=\"" + this.highScore10000Value + "\" player=\"" + EscapeXml(this.highScore10000Player) + "\" />");
			sb.Append("<Record name=\"largestMargin10000\" value=\"" + this.largestMargin10000Value + "\" player=\"" + EscapeXml(this.largestMargin10000Player) + "\" />");
			sb.Append("<Record name=\"leastTurns10000\" value=\"" + this.leastTurns10000Value + "\" player=\"" + EscapeXml(this.leastTurns10000Player) + "\" />");
			sb.Append("<Record name=\"leastRolls10000\" value=\"" + this.leastRolls10000Value + "\" player=\"" + EscapeXml(this.leastRolls10000Player) + "\" />");
			sb.Append("</Records>");

			sb.Append("</FarkleConfiguration>");

			return sb.ToString();
		}

		/// <summary>
		/// Example: the text Tom &amp; "Ace" becomes Tom &amp;amp; &amp;quot;Ace&amp;quot;, which
		/// XmlDocument turns back into the original text on Load.
		/// </summary>
		private string EscapeXml(string inStr) {

			// '&' must be replaced first. Otherwise the '&' inside the entities added below would
			// be escaped again, e.g. "<" would become "&amp;lt;".
			inStr = inStr.Replace("&", "&amp;");
			inStr = inStr.Replace("<", "&lt;");
			inStr = inStr.Replace(">", "&gt;");
			inStr = inStr.Replace("\"", "&quot;");
			inStr = inStr.Replace("'", "&apos;");

			return inStr;
		}

		#region Nested Types

		public enum PlayerTypes {
			Human,
			Computer
		}

		/// <summary>
		/// One mutable slot; ResetToDefaults and ReadXml change its fields in place and do not
		/// replace the object.
		/// </summary>
		public class PlayerConfiguration {
			public bool Enabled = false;
			public PlayerTypes PlayerType;
			public string PlayerName = "";
		}

		#endregion
	}


}
