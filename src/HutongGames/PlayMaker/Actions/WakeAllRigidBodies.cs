namespace HutongGames.PlayMaker.Actions
{
using System;
using UnityEngine;

  [ActionCategory(ActionCategory.Physics)]
  [Tooltip("Rigid bodies start sleeping when they come to rest. This action wakes up all rigid bodies in the scene. E.g., if you Set Gravity and want objects at rest to respond.")]
  public class WakeAllRigidBodies : FsmStateAction
  {
    /// <summary>
    /// When true the action never finishes and wakes every body each frame.
    /// </summary>
    public bool everyFrame;
    private Rigidbody[] bodies;

    public override void Reset()
    {
      everyFrame = false;
    }

    public override void OnEnter()
    {
      bodies = (UnityEngine.Object.FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[]);
      this.DoWakeAll();
      if (!everyFrame)
      {
        Finish();
      }
    }

    public override void OnUpdate()
    {
      this.DoWakeAll();
    }

    private void DoWakeAll()
    {
      // The scene is searched again on every call, so bodies created after entry are woken too.
      this.bodies = (UnityEngine.Object.FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[]);
      if (this.bodies != null)
      {
        Rigidbody[] array = this.bodies;
        for (int i = 0; i < array.Length; i++)
        {
          Rigidbody rigidbody = array[i];
          rigidbody.WakeUp();
        }
      }
    }
  }
}
