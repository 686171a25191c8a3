using UnityEngine;

/// <summary>
/// An object shown with the 3D camera, such as the car pack on the first-car screen.
/// </summary>
public class ObjectWithCamersPoint : MonoBehaviour
{
}
