// Stand-in for TouchScript's gestures (TouchScript.Gestures) and its inspector attributes (TouchScript.Utils.Attributes).
// A plain stand-in: no touch input is read, so no gesture is recognised; a gesture keeps its last values.
using System;
using UnityEngine;

namespace TouchScript.Gestures
{
    public abstract class Gesture : MonoBehaviour { public Vector2 ScreenPosition { get; protected set; } }
    public class TapGesture : Gesture { }
    public class ScaleGesture : Gesture { public float LocalDeltaScale { get; protected set; } = 1f; }
    public class RotateGesture : Gesture { }
}

namespace TouchScript.Utils.Attributes
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class ToggleLeftAttribute : PropertyAttribute { }
}
