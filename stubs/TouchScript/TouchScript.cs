// Stand-in for TouchScript's gestures (TouchScript.Gestures) and its inspector attributes (TouchScript.Utils.Attributes).
// A plain stand-in: no touch input is read, so no gesture is recognised and no gesture event is raised; a gesture keeps
// its last values.
using System;
using UnityEngine;

namespace TouchScript.Gestures
{
    public abstract class Gesture : MonoBehaviour { public Vector2 ScreenPosition { get; protected set; } }
    public class TapGesture : Gesture { public event EventHandler<EventArgs> Tapped; }
    public class ScaleGesture : Gesture
    {
        public float LocalDeltaScale { get; protected set; } = 1f;
        public event EventHandler<EventArgs> Scaled;
        public event EventHandler<EventArgs> ScaleCompleted;
    }
    public class RotateGesture : Gesture
    {
        public event EventHandler<EventArgs> Rotated;
        public event EventHandler<EventArgs> RotateCompleted;
    }
}

namespace TouchScript.Utils.Attributes
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class ToggleLeftAttribute : PropertyAttribute { }
}
