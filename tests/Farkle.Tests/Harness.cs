using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ObleVia;
using ObleVia.Farkle;

// Windows Forms and the program's singletons (Configuration, FarkleTheme, PlayerInput) are shared.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the program's cards as MainForm does: input through their Handle* methods, frames
/// through GameCardBase.HandleTimer with ticks 50 ms apart, dialogs answered from a timer.
/// </summary>
static class Harness
{
	static int ticks = 1000000;
	static readonly MethodInfo handleTimer = typeof(GameCardBase).GetMethod("HandleTimer", BindingFlags.NonPublic | BindingFlags.Instance);

	/// <summary>
	/// Two players, the first Human and the second Computer, the first always starting;
	/// everything else at the program's defaults. The copy stays unregistered.
	/// </summary>
	public static void ResetConfiguration()
	{
		Configuration config = Configuration.Current;
		config.ResetToDefaults();
		config.players[0].PlayerType = Configuration.PlayerTypes.Human;
		config.players[2].Enabled = false;
		config.players[3].Enabled = false;
		config.randomStartingPlayer = false;
		config.registrationKey = "";
		config.CheckRegistration();
		Assert.False(config.registered);
	}

	public static T Field<T>(object o, string name)
	{
		for (Type t = o.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
			if (f != null)
			{
				return (T)f.GetValue(o);
			}
		}
		throw new ArgumentException(name);
	}

	public static void Frames(IGameCard card, int count)
	{
		for (int i = 0; i < count; i++)
		{
			handleTimer.Invoke(card, new object[] { ticks });
			ticks += 50;
		}
	}

	public static void FramesUntil(IGameCard card, Func<bool> done, int max = 5000)
	{
		for (int i = 0; i < max && !done(); i++)
		{
			Frames(card, 1);
		}
		Assert.True(done(), "not reached within " + max + " frames");
	}

	public static void Click(IGameCard card, SpriteBase sprite)
	{
		MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, sprite.X + 4, sprite.Y + 4, 0);
		card.HandleMouseDown(null, e);
		card.HandleMouseUp(null, e);
	}

	public static void Key(IGameCard card, Keys key)
	{
		card.HandleKeyUp(null, new KeyEventArgs(key));
	}

	/// <summary>
	/// A MenuCard on a MainForm, initialised as MainForm_Load does (the form is not shown, so
	/// no trial notice); its timer is left stopped, frames come from Frames.
	/// </summary>
	public static MenuCard OpenMenu()
	{
		MenuCard menu = new MenuCard();
		menu.Initialize(new MainForm());
		return menu;
	}

	/// <summary>
	/// Play! on the menu screen, pressed with the mouse; returns the game card it starts, its
	/// own timer stopped.
	/// </summary>
	public static FarkleCard Play(MenuCard menu)
	{
		Click(menu, Field<MenuNewGameButtonSprite>(menu, "newGameSprite"));
		FarkleCard card = Field<FarkleCard>(menu, "farkleCard");
		card.Pause();
		return card;
	}

	/// <summary>
	/// Runs show, which opens modal dialogs; each step answers the next dialog whose caption
	/// matches, in order. Returns how many steps ran.
	/// </summary>
	public static int Answer(Action show, params Tuple<string, Action<Form>>[] steps)
	{
		int next = 0;
		Timer timer = new Timer();
		timer.Interval = 50;
		timer.Tick += delegate
		{
			if (next >= steps.Length)
			{
				return;
			}
			Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Text == steps[next].Item1);
			if (form != null)
			{
				// Posted, so that a dialog the step opens runs its own loop outside this tick.
				Action<Form> act = steps[next++].Item2;
				form.BeginInvoke(new MethodInvoker(() => act(form)));
			}
		};
		timer.Start();
		try
		{
			show();
		}
		finally
		{
			timer.Dispose();
		}
		return next;
	}

	public static Tuple<string, Action<Form>> Step(string caption, Action<Form> act)
	{
		return Tuple.Create(caption, act);
	}
}
