/*
 * Exposes a car body's mesh and its renderer's first material, reading and writing textures and
 * colors through shader property names.
 */
using UnityEngine;

public class CarShell : MonoBehaviour {

	[SerializeField]MeshFilter meshFilter;

	public Mesh Mesh { get{ return meshFilter.mesh; } set{ meshFilter.mesh = value; } }

	/// <summary>
	/// Renderer.materials returns a copy of the array, so the setter edits the copy and assigns it
	/// back for the change to take effect.
	/// </summary>
	public Material ShellMaterial{ get { return renderer.materials[0]; } set{ Material[] mats = renderer.materials; mats[0] = value; renderer.materials = mats; } }

	public Texture ShellTexture{ get { return renderer.materials[0].GetTexture("_MainTex"); } set { renderer.materials[0].SetTexture("_MainTex", value); } }
	public Texture StickerTexture{ get { return renderer.materials[0].GetTexture("_DecalTex"); } set { renderer.materials[0].SetTexture("_DecalTex", value); } }

	public Color ShellColor{ get { return renderer.materials[0].GetColor("_Color"); } set { renderer.materials[0].SetColor("_Color", value); } }
	public Color StickerColor{ get { return renderer.materials[0].GetColor("_Color2"); } set { renderer.materials[0].SetColor("_Color2", value); } }

}
