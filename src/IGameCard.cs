/*
 * Contract for a game screen: it takes a host Control at initialization, can be run and paused,
 * receives the form's mouse and key events plus menu and toolbar events, and reports its outcome
 * through Done and Result.
 */
using System;
using System.Windows.Forms;

namespace ObleVia
{
	public interface IGameCard : IDisposable
	{
		void Initialize(Control host);
		void Run();
    void Pause();
    bool Done { get; }
    string Result { get; }

    // pass off Form events
    void HandleMouseDown(object sender, MouseEventArgs e);
    void HandleMouseMove(object sender, MouseEventArgs e);
    void HandleMouseUp(object sender, MouseEventArgs e);
    void HandleKeyDown(object sender, KeyEventArgs e);
    void HandleKeyUp(object sender, KeyEventArgs e);

    // pass off Menu and ToolBar events
    bool HandleMenuItem(string name, MenuItem menuItem);
    bool HandleToolBarButton(string name, ToolBarButton toolBarButton);

    void HandleScreenChange();
  }
}
