using UnityEngine;

/// <summary>
/// Pvp world.
/// </summary>
public class PvpWorld : UIWorld<PvpWorld>
{
	/// <summary>
	/// The cars.
	/// </summary>
	[SerializeField]
	protected ModelCarUIInterface[] cars;
	
	/// <summary>
	/// Gets the cars.
	/// </summary>
	/// <value>The cars.</value>
	public ModelCarUIInterface[] Cars
	{
		get {
			return cars;
		}
	}
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected void Awake()
	{
		if (EstablishTwitchySingleton(this))
		{
			
		}
		else
		{
			// A second copy destroys its whole GameObject so that only one instance lives.
			Destroy (this.gameObject);
		}
	}
}
