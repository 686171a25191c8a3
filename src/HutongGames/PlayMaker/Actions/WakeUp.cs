namespace HutongGames.PlayMaker.Actions
{
using System;
using UnityEngine;

  [ActionCategory(ActionCategory.Physics)]
  [Tooltip("Forces a Game Object's Rigid Body to wake up.")]
  public class WakeUp : FsmStateAction
  {
    [RequiredField]
    [CheckForComponent(typeof(Rigidbody))]
    public FsmOwnerDefault gameObject;

    public override void Reset()
    {
      gameObject = null;
    }

    public override void OnEnter()
    {
      DoWakeUp();
      Finish();
    }

    private void DoWakeUp()
    {
      // UseOwner means the FSM's own GameObject. A missing object, or one without a Rigidbody, is
      // skipped silently.
      GameObject go = (gameObject.OwnerOption == OwnerDefaultOption.UseOwner) ? Owner : gameObject.GameObject.Value;
      if (go == null)
      {
        return;
      }
      if (go.rigidbody == null)
      {
        return;
      }
      go.rigidbody.WakeUp();
    }
  }
}
