/*
 * Shows the player-editable settings of Configuration.Current in three tabs and writes them back
 * when OK is chosen. Load copies every setting into the controls, then enables only as many player
 * rows as NUM_PLAYERS shows. OK runs CommitChanges, which compares each value with the stored one
 * before overwriting it, saves, and closes with Abort instead of OK only when the form was opened
 * in a game and the players, a playing player's type or the goal changed. Cancel closes without
 * writing anything.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObleVia.Farkle
{
	/// <summary>
	/// Edits the settings in Configuration.Current that a player sets. OK saves them; in a game,
	/// a change that the game in progress cannot take closes with Abort so the caller ends it.
	/// </summary>
	public class OptionsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem MENU_OK;
		private System.Windows.Forms.MenuItem MENU_CANCEL;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage PLAYERS_PAGE;
		private System.Windows.Forms.TabPage RULES_PAGE;
		private System.Windows.Forms.TabPage OTHER_PAGE;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.NumericUpDown NUM_PLAYERS;
		private System.Windows.Forms.TextBox[] PLAYER_NAME;
		private System.Windows.Forms.ComboBox[] PLAYER_TYPE;
		private System.Windows.Forms.CheckBox RANDOM_STARTING_PLAYER;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox PLAY_TO_SCORE;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.NumericUpDown BREAK_IN_SCORE;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.NumericUpDown MIN_TURN_SCORE;
		private System.Windows.Forms.CheckBox MUST_ROLL_ON_SIX_HELD;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.NumericUpDown COMPUTER_SPEED;
		private System.Windows.Forms.CheckBox LEARNING_MODE;
		private System.Windows.Forms.CheckBox PLAY_SOUND_EFFECTS;
		private System.Windows.Forms.CheckBox SHOW_SCORING_HINTS;
		private System.Windows.Forms.CheckBox SORT_DICE;
		private System.Windows.Forms.CheckBox SHOW_FRAME_RATE;

		/// <summary>
		/// Read only when closing: outside a game, changes that would end one still close with OK.
		/// </summary>
		private bool inGame;

		public OptionsForm(bool inGame)
		{
			this.inGame = inGame;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.MENU_OK = new System.Windows.Forms.MenuItem();
			this.MENU_CANCEL = new System.Windows.Forms.MenuItem();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.PLAYERS_PAGE = new System.Windows.Forms.TabPage();
			this.RULES_PAGE = new System.Windows.Forms.TabPage();
			this.OTHER_PAGE = new System.Windows.Forms.TabPage();
			this.label1 = new System.Windows.Forms.Label();
			this.NUM_PLAYERS = new System.Windows.Forms.NumericUpDown();
			this.PLAYER_NAME = new System.Windows.Forms.TextBox[4];
			this.PLAYER_TYPE = new System.Windows.Forms.ComboBox[4];
			this.RANDOM_STARTING_PLAYER = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.PLAY_TO_SCORE = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.BREAK_IN_SCORE = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.MIN_TURN_SCORE = new System.Windows.Forms.NumericUpDown();
			this.MUST_ROLL_ON_SIX_HELD = new System.Windows.Forms.CheckBox();
			this.label5 = new System.Windows.Forms.Label();
			this.COMPUTER_SPEED = new System.Windows.Forms.NumericUpDown();
			this.LEARNING_MODE = new System.Windows.Forms.CheckBox();
			this.PLAY_SOUND_EFFECTS = new System.Windows.Forms.CheckBox();
			this.SHOW_SCORING_HINTS = new System.Windows.Forms.CheckBox();
			this.SORT_DICE = new System.Windows.Forms.CheckBox();
			this.SHOW_FRAME_RATE = new System.Windows.Forms.CheckBox();
			this.tabControl1.SuspendLayout();
			this.SuspendLayout();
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
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.PLAYERS_PAGE);
			this.tabControl1.Controls.Add(this.RULES_PAGE);
			this.tabControl1.Controls.Add(this.OTHER_PAGE);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Name = "tabControl1";
			// 
			// PLAYERS_PAGE
			// 
			this.PLAYERS_PAGE.Controls.Add(this.label1);
			this.PLAYERS_PAGE.Controls.Add(this.NUM_PLAYERS);
			this.PLAYERS_PAGE.Controls.Add(this.RANDOM_STARTING_PLAYER);
			this.PLAYERS_PAGE.Name = "PLAYERS_PAGE";
			this.PLAYERS_PAGE.Text = "Players";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 10);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(120, 20);
			this.label1.Text = "Number of players";
			// 
			// NUM_PLAYERS
			// 
			this.NUM_PLAYERS.Location = new System.Drawing.Point(136, 8);
			this.NUM_PLAYERS.Minimum = new decimal(2);
			this.NUM_PLAYERS.Maximum = new decimal(4);
			this.NUM_PLAYERS.Name = "NUM_PLAYERS";
			this.NUM_PLAYERS.Size = new System.Drawing.Size(56, 22);
			this.NUM_PLAYERS.TabIndex = 0;
			this.NUM_PLAYERS.ValueChanged += new System.EventHandler(this.NUM_PLAYERS_ValueChanged);
			// 
			// PLAYER_NAME, PLAYER_TYPE: one row for each of the four player slots
			// 
			for (int i = 0; i < this.PLAYER_NAME.Length; i++)
			{
				this.PLAYER_NAME[i] = new System.Windows.Forms.TextBox();
				this.PLAYER_NAME[i].Location = new System.Drawing.Point(8, 40 + 28 * i);
				this.PLAYER_NAME[i].Name = "PLAYER_NAME" + i;
				this.PLAYER_NAME[i].Size = new System.Drawing.Size(120, 22);
				this.PLAYER_NAME[i].TabIndex = 1 + 2 * i;
				this.PLAYER_TYPE[i] = new System.Windows.Forms.ComboBox();
				this.PLAYER_TYPE[i].DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				this.PLAYER_TYPE[i].Items.Add("Human");
				this.PLAYER_TYPE[i].Items.Add("Computer");
				this.PLAYER_TYPE[i].Location = new System.Drawing.Point(136, 40 + 28 * i);
				this.PLAYER_TYPE[i].Name = "PLAYER_TYPE" + i;
				this.PLAYER_TYPE[i].Size = new System.Drawing.Size(88, 22);
				this.PLAYER_TYPE[i].TabIndex = 2 + 2 * i;
				this.PLAYERS_PAGE.Controls.Add(this.PLAYER_NAME[i]);
				this.PLAYERS_PAGE.Controls.Add(this.PLAYER_TYPE[i]);
			}
			// 
			// RANDOM_STARTING_PLAYER
			// 
			this.RANDOM_STARTING_PLAYER.Location = new System.Drawing.Point(8, 156);
			this.RANDOM_STARTING_PLAYER.Name = "RANDOM_STARTING_PLAYER";
			this.RANDOM_STARTING_PLAYER.Size = new System.Drawing.Size(216, 22);
			this.RANDOM_STARTING_PLAYER.TabIndex = 9;
			this.RANDOM_STARTING_PLAYER.Text = "Random starting player";
			// 
			// RULES_PAGE
			// 
			this.RULES_PAGE.Controls.Add(this.label2);
			this.RULES_PAGE.Controls.Add(this.PLAY_TO_SCORE);
			this.RULES_PAGE.Controls.Add(this.label3);
			this.RULES_PAGE.Controls.Add(this.BREAK_IN_SCORE);
			this.RULES_PAGE.Controls.Add(this.label4);
			this.RULES_PAGE.Controls.Add(this.MIN_TURN_SCORE);
			this.RULES_PAGE.Controls.Add(this.MUST_ROLL_ON_SIX_HELD);
			this.RULES_PAGE.Controls.Add(this.label5);
			this.RULES_PAGE.Controls.Add(this.COMPUTER_SPEED);
			this.RULES_PAGE.Name = "RULES_PAGE";
			this.RULES_PAGE.Text = "Rules";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 10);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(120, 20);
			this.label2.Text = "Play to";
			// 
			// PLAY_TO_SCORE
			// 
			this.PLAY_TO_SCORE.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.PLAY_TO_SCORE.Items.Add("5000");
			this.PLAY_TO_SCORE.Items.Add("10000");
			this.PLAY_TO_SCORE.Location = new System.Drawing.Point(136, 8);
			this.PLAY_TO_SCORE.Name = "PLAY_TO_SCORE";
			this.PLAY_TO_SCORE.Size = new System.Drawing.Size(88, 22);
			this.PLAY_TO_SCORE.TabIndex = 0;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 38);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(120, 20);
			this.label3.Text = "Break-in score";
			// 
			// BREAK_IN_SCORE
			// 
			this.BREAK_IN_SCORE.Increment = new decimal(50);
			this.BREAK_IN_SCORE.Location = new System.Drawing.Point(136, 36);
			this.BREAK_IN_SCORE.Maximum = new decimal(10000);
			this.BREAK_IN_SCORE.Name = "BREAK_IN_SCORE";
			this.BREAK_IN_SCORE.Size = new System.Drawing.Size(88, 22);
			this.BREAK_IN_SCORE.TabIndex = 1;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 66);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(120, 20);
			this.label4.Text = "Minimum turn score";
			// 
			// MIN_TURN_SCORE
			// 
			this.MIN_TURN_SCORE.Increment = new decimal(50);
			this.MIN_TURN_SCORE.Location = new System.Drawing.Point(136, 64);
			this.MIN_TURN_SCORE.Maximum = new decimal(10000);
			this.MIN_TURN_SCORE.Name = "MIN_TURN_SCORE";
			this.MIN_TURN_SCORE.Size = new System.Drawing.Size(88, 22);
			this.MIN_TURN_SCORE.TabIndex = 2;
			// 
			// MUST_ROLL_ON_SIX_HELD
			// 
			this.MUST_ROLL_ON_SIX_HELD.Location = new System.Drawing.Point(8, 92);
			this.MUST_ROLL_ON_SIX_HELD.Name = "MUST_ROLL_ON_SIX_HELD";
			this.MUST_ROLL_ON_SIX_HELD.Size = new System.Drawing.Size(216, 22);
			this.MUST_ROLL_ON_SIX_HELD.TabIndex = 3;
			this.MUST_ROLL_ON_SIX_HELD.Text = "Must roll when six dice are held";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 122);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(120, 20);
			this.label5.Text = "Computer speed (ms)";
			// 
			// COMPUTER_SPEED
			// 
			this.COMPUTER_SPEED.Increment = new decimal(100);
			this.COMPUTER_SPEED.Location = new System.Drawing.Point(136, 120);
			this.COMPUTER_SPEED.Maximum = new decimal(5000);
			this.COMPUTER_SPEED.Name = "COMPUTER_SPEED";
			this.COMPUTER_SPEED.Size = new System.Drawing.Size(88, 22);
			this.COMPUTER_SPEED.TabIndex = 4;
			// 
			// OTHER_PAGE
			// 
			this.OTHER_PAGE.Controls.Add(this.LEARNING_MODE);
			this.OTHER_PAGE.Controls.Add(this.PLAY_SOUND_EFFECTS);
			this.OTHER_PAGE.Controls.Add(this.SHOW_SCORING_HINTS);
			this.OTHER_PAGE.Controls.Add(this.SORT_DICE);
			this.OTHER_PAGE.Controls.Add(this.SHOW_FRAME_RATE);
			this.OTHER_PAGE.Name = "OTHER_PAGE";
			this.OTHER_PAGE.Text = "Other";
			// 
			// LEARNING_MODE
			// 
			this.LEARNING_MODE.Location = new System.Drawing.Point(8, 8);
			this.LEARNING_MODE.Name = "LEARNING_MODE";
			this.LEARNING_MODE.Size = new System.Drawing.Size(216, 22);
			this.LEARNING_MODE.TabIndex = 0;
			this.LEARNING_MODE.Text = "Learning mode";
			// 
			// PLAY_SOUND_EFFECTS
			// 
			this.PLAY_SOUND_EFFECTS.Location = new System.Drawing.Point(8, 36);
			this.PLAY_SOUND_EFFECTS.Name = "PLAY_SOUND_EFFECTS";
			this.PLAY_SOUND_EFFECTS.Size = new System.Drawing.Size(216, 22);
			this.PLAY_SOUND_EFFECTS.TabIndex = 1;
			this.PLAY_SOUND_EFFECTS.Text = "Play sound effects";
			// 
			// SHOW_SCORING_HINTS
			// 
			this.SHOW_SCORING_HINTS.Location = new System.Drawing.Point(8, 64);
			this.SHOW_SCORING_HINTS.Name = "SHOW_SCORING_HINTS";
			this.SHOW_SCORING_HINTS.Size = new System.Drawing.Size(216, 22);
			this.SHOW_SCORING_HINTS.TabIndex = 2;
			this.SHOW_SCORING_HINTS.Text = "Show scoring hints";
			// 
			// SORT_DICE
			// 
			this.SORT_DICE.Location = new System.Drawing.Point(8, 92);
			this.SORT_DICE.Name = "SORT_DICE";
			this.SORT_DICE.Size = new System.Drawing.Size(216, 22);
			this.SORT_DICE.TabIndex = 3;
			this.SORT_DICE.Text = "Sort dice";
			// 
			// SHOW_FRAME_RATE
			// 
			this.SHOW_FRAME_RATE.Location = new System.Drawing.Point(8, 120);
			this.SHOW_FRAME_RATE.Name = "SHOW_FRAME_RATE";
			this.SHOW_FRAME_RATE.Size = new System.Drawing.Size(216, 22);
			this.SHOW_FRAME_RATE.TabIndex = 4;
			this.SHOW_FRAME_RATE.Text = "Show frame rate";
			// 
			// OptionsForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.tabControl1);
			this.Menu = this.mainMenu1;
			this.Name = "OptionsForm";
			this.Text = "Options";
			this.Load += new System.EventHandler(this.OptionsForm_Load);
			this.tabControl1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void OptionsForm_Load(object sender, System.EventArgs e)
		{
			Configuration config = Configuration.Current;

			int numPlayers = 0;
			// Indexes the four-slot control arrays by player index, so config.players must not
			// hold more than four players.
			for (int i = 0; i < config.players.Length; i++)
			{
				if (config.players[i].Enabled)
				{
					numPlayers++;
				}
				PLAYER_NAME[i].Text = config.players[i].PlayerName;
				PLAYER_TYPE[i].SelectedIndex = (config.players[i].PlayerType == Configuration.PlayerTypes.Human ? 0 : 1);
			}
			// NUM_PLAYERS accepts only 2 to 4, and a Value outside that range throws; one enabled
			// player still shows 2.
			NUM_PLAYERS.Value = Math.Max(2, numPlayers);
			// Called directly because assigning the value the box already holds raises no
			// ValueChanged. With two enabled players, rows 3 and 4 would then stay enabled.
			NUM_PLAYERS_ValueChanged(NUM_PLAYERS, EventArgs.Empty);
			RANDOM_STARTING_PLAYER.Checked = config.randomStartingPlayer;

			// Any goal other than 5000 selects the 10000 entry.
			PLAY_TO_SCORE.SelectedIndex = (config.playToScore == 5000 ? 0 : 1);
			// Both score boxes allow 0 to 10000, and a stored value outside that range throws
			// here.
			BREAK_IN_SCORE.Value = config.breakInScore;
			MIN_TURN_SCORE.Value = config.minTurnScore;
			MUST_ROLL_ON_SIX_HELD.Checked = config.mustRollOnSixHeld;
			COMPUTER_SPEED.Value = config.computerSpeed;

			LEARNING_MODE.Checked = config.learningMode;
			PLAY_SOUND_EFFECTS.Checked = config.playSoundEffects;
			SHOW_SCORING_HINTS.Checked = config.showScoringHints;
			SORT_DICE.Checked = config.sortDice;
			SHOW_FRAME_RATE.Checked = config.showFrameRate;
		}

		/// <summary>
		/// The first that many slots play, since the engine's player n is slot n.
		/// </summary>
		private void NUM_PLAYERS_ValueChanged(object sender, System.EventArgs e)
		{
			for (int i = 0; i < PLAYER_NAME.Length; i++)
			{
				// Value is decimal; for 3, slots 0, 1 and 2 are enabled and slot 3 is disabled.
				PLAYER_NAME[i].Enabled = (i < NUM_PLAYERS.Value);
				PLAYER_TYPE[i].Enabled = (i < NUM_PLAYERS.Value);
			}
		}

		private void CommitChanges()
		{
			Configuration config = Configuration.Current;

			// A game in progress cannot take another number of players, a player's other type or
			// another goal.
			bool endsGame = false;
			for (int i = 0; i < config.players.Length; i++)
			{
				bool enabled = (i < NUM_PLAYERS.Value);
				Configuration.PlayerTypes playerType = (PLAYER_TYPE[i].SelectedIndex == 0 ? Configuration.PlayerTypes.Human : Configuration.PlayerTypes.Computer);
				// Compares before the writes below overwrite the stored values. Enabling slot 2
				// ends the game; changing a disabled slot's type or any name does not.
				if (enabled != config.players[i].Enabled || (enabled && playerType != config.players[i].PlayerType))
				{
					endsGame = true;
				}

				config.players[i].Enabled = enabled;
				config.players[i].PlayerType = playerType;
				// Names and types are stored for disabled slots too, so they come back when a slot
				// is enabled again.
				config.players[i].PlayerName = PLAYER_NAME[i].Text;
			}
			config.randomStartingPlayer = RANDOM_STARTING_PLAYER.Checked;

			int playToScore = (PLAY_TO_SCORE.SelectedIndex == 0 ? 5000 : 10000);
			if (playToScore != config.playToScore)
			{
				endsGame = true;
			}
			config.playToScore = playToScore;
			config.breakInScore = (int)BREAK_IN_SCORE.Value;
			config.minTurnScore = (int)MIN_TURN_SCORE.Value;
			config.mustRollOnSixHeld = MUST_ROLL_ON_SIX_HELD.Checked;
			config.computerSpeed = (int)COMPUTER_SPEED.Value;

			config.learningMode = LEARNING_MODE.Checked;
			config.playSoundEffects = PLAY_SOUND_EFFECTS.Checked;
			config.showScoringHints = SHOW_SCORING_HINTS.Checked;
			config.sortDice = SORT_DICE.Checked;
			config.showFrameRate = SHOW_FRAME_RATE.Checked;

			// Saves before closing, also when the result is Abort.
			config.Save();

			this.DialogResult = (inGame && endsGame) ? DialogResult.Abort : DialogResult.OK;
			this.Close();
		}

		private void MENU_OK_Click(object sender, System.EventArgs e)
		{
			this.CommitChanges();
		}

		private void MENU_CANCEL_Click(object sender, System.EventArgs e)
		{
			// The controls' edits are dropped; Configuration.Current keeps what Load showed.
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
	}
}
