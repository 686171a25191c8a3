namespace HutongGames.PlayMaker.Actions
{
using UnityEngine;

  [ActionCategory(ActionCategory.Time)]
  [Tooltip("Delays a State from finishing by the specified time. NOTE: Other actions continue, but FINISHED can't happen before Time.")]
  public class Wait : FsmStateAction
  {
    [RequiredField]
    public FsmFloat time;
    public FsmEvent finishEvent;
    public bool realTime;
    private float startTime;
    private float timer;

    public override void Reset()
    {
      time = 1f;
      finishEvent = null;
      realTime = false;
    }

    public override void OnEnter()
    {
      // A zero or negative time fires finishEvent and finishes on entry, so OnUpdate never runs.
      if (time.Value <= 0f)
      {
        Fsm.Event(finishEvent);
        Finish();
        return;
      }
      startTime = FsmTime.RealtimeSinceStartup;
      timer = 0f;
    }

    public override void OnUpdate()
    {
      // Real time ignores Time.timeScale, so the wait still passes while the game is paused.
      if (realTime)
      {
        timer = FsmTime.RealtimeSinceStartup - startTime;
      }
      else
      {
        timer += Time.deltaTime;
      }
      if (timer >= time.Value)
      {
        Finish();
        if (finishEvent != null)
        {
          Fsm.Event(finishEvent);
        }
      }
    }
  }
}
