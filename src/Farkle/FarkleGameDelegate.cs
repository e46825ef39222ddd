/*
 * Defines the kinds of event a Farkle game reports and the callback that receives one.
 */
namespace ObleVia.Farkle
{
  public delegate void FarkleGameDelegate(FarkleGameEvents e);

  public enum FarkleGameEvents
  {
    StartGame,
    GameOver,
    DiceRolled,
    DicePassed,
    DieHeldStatusChanged,
    InvalidAction,
    HintChanged,
    PlayerOut,
    WinnerDetermined
  }  
}
