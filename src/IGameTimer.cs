/*
 * Contract for a timer that can be started and stopped, has a byte frame rate, and raises Notify
 * with a tick count.
 */
using System;

namespace ObleVia
{
  public delegate void TimerNotification(int ticks);
  
  public interface IGameTimer : IDisposable
  {
    void Start();
    void Stop();

    byte Fps { get; set; }
    event TimerNotification Notify;
  }
}
