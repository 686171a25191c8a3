using UnityEngine;

/// <summary>
/// The particle effect behind the UI: AcceptStart lets it emit, AcceptEnd stops it and clears what is left.
/// </summary>
public class ParticleSystem2D : MonoBehaviour
{
	[SerializeField] protected ParticleSystem particles;

	/// <summary>
	/// Starts with _particleNum particles on screen at once, then keeps emitting.
	/// </summary>
	public void AcceptStart(int _particleNum)
	{
		particles.enableEmission = true;
		particles.Play();
		particles.Emit(_particleNum);
	}

	public void AcceptEnd()
	{
		particles.enableEmission = false;
		particles.Stop();
		particles.Clear();
	}
}
