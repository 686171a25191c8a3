using UnityEngine;

/// <summary>The game's delegate types, and calls that do nothing when no one listens.</summary>
public static class Delegate
{
	public delegate void VoidDelegate();
	public delegate void IntDelegate(int value);
	public delegate void BooleanDelegate(bool value);
	public delegate void GameObjectDelegate(GameObject go);
	public delegate void SystemObjectDelegate(object obj);
	public delegate void ActionDelegate(VoidDelegate callback);

	/// <summary>
	/// The delegate is a parameter, so the null check and the call see the same value.
	/// </summary>
	public static void SafeCall(VoidDelegate callback) { if (callback != null) callback(); }
	public static void SafeCall(IntDelegate callback, int value) { if (callback != null) callback(value); }
	public static void SafeCall(BooleanDelegate callback, bool value) { if (callback != null) callback(value); }
	public static void SafeCall(GameObjectDelegate callback, GameObject go) { if (callback != null) callback(go); }
}
