/*
 * Extends the confirm popup with a private store package cell field and a package-taking method.
 */
using UnityEngine;
using UnityEngine.UI;
using Twitchy.Localization;

/// <summary>
/// Store package popup.
/// </summary>
public class StorePackagePopup : ConfirmPopup
{
	
	private StorePackageCell packageCell;
	
	public void SetPackage(StorePackageCell inputPackage)
	{
	}
}
