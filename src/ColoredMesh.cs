/*
 * Paints every vertex of this object's mesh with CubeColor. Reading MeshFilter.mesh gives this
 * renderer its own mesh instance, so other objects sharing the asset keep their colours.
 */
using UnityEngine;

public class ColoredMesh : MonoBehaviour {
	public Color InitialColor {get;set;}
	public Color CubeColor {get;set;}
	Mesh mesh;
	public int index;

	public void UpdateColor() {
		mesh = GetComponent<MeshFilter> ().mesh;
		Vector3[] vertices = mesh.vertices;
		Color[] colors = new Color[vertices.Length];
		
		for (var i = 0; i < vertices.Length; i++) {
			colors[i] = CubeColor;
		}

		mesh.colors = colors;
	}
}
