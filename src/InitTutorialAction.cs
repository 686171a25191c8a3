using HutongGames.PlayMaker;
using Ralmero;

  [ActionCategory("GameUI")]
  public class InitTutorialAction : FsmStateAction
  {
    /// <summary>
    /// Never calls Finish; the state leaves only through another event.
    /// </summary>
    public override void OnEnter()
    {
      TutorialController.Instance.StartTutorial();
    }
  }
