/*
 * At Start, looks each material's shader up again by name and reassigns it, using the skinned mesh
 * renderer when present and the mesh renderer otherwise; a shader not found is logged and left as
 * is.
 */
using UnityEngine;

public class MaterialReloader : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Material[] materials = GetComponent<SkinnedMeshRenderer> () ? GetComponent<SkinnedMeshRenderer> ().materials : GetComponent<MeshRenderer> ().materials;

		foreach (Material m in materials) {
			DebugHelpers.Log ("Material Name: " + m.shader.name);

			string shaderName = m.shader.name;
			Shader shader = Shader.Find (shaderName);

			if (shader != null) {
				m.shader = shader;
			} else {
				DebugHelpers.Log ("Warning unable to refresh shader: " + shaderName + " in material " + m.name);
			}
		}
	}
}
