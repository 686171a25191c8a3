using UnityEngine;

/// <summary>A shared material and the number of parts that use it.</summary>
public class MaterialRef
{
	public Material material;
	public int refCount;

	public MaterialRef(Material mat)
	{
		material = mat;
	}
}
