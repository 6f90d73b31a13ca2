/*
 * Sets this renderer's material texture from the textures array, by a random index or a given one;
 * only the random pick is stored in textureIndex.
 */
using UnityEngine;

public class EggTextureRandomizer : MonoBehaviour {

	public Texture[] textures;
	public int textureIndex = 0;
	
	void Start () {
	
	}

	public void RandomTexture() {
		textureIndex = Random.Range (0, this.textures.Length);
		this.GetComponent<Renderer> ().material.mainTexture = textures [textureIndex];
	}
	public void SetTextureByIndex(int index) {
		this.GetComponent<Renderer> ().material.mainTexture = textures [index];
	}
}
