/*
 * A pickup that reacts to a collider tagged or named as the player or goose. It plays its sound
 * through the player script, hands itself to the player's collection, shows its effect, then
 * deactivates and removes this component. Pickups falling below y = -3 are destroyed.
 */
using UnityEngine;

public class CollectibleItemScript : MonoBehaviour {

	public ItemType_E type = ItemType_E.COIN;
	public int value = 0;

	private PlayerControllerScript targetPlayer;

	public AudioClip audioClip;
	public GameObject itemEffect;

	void Start() {
		this.targetPlayer = GameObject.FindGameObjectWithTag ("Player").GetComponent<PlayerControllerScript> ();
	}
	
	void FixedUpdate() {
		if (this.transform.position.y < -3.0f) {
			Destroy (this.gameObject);
		}
	}
	
	void OnTriggerEnter(Collider other) {

		if (other.gameObject.tag == "Player" || other.gameObject.name == "GooseCollider" || other.gameObject.CompareTag("Goose.Collider")) {
			this.targetPlayer.PlaySoundEffects (this.audioClip, 0.5f);
			this.targetPlayer.AddItemToCollections (this);

			if (this.itemEffect) {
				// Reparenting the effect to this object's parent keeps it visible after this
				// object is deactivated.
				this.itemEffect.transform.parent = this.transform.parent;
				this.itemEffect.SetActive (true);
			}

			this.gameObject.SetActive (false);
			Destroy (this);
		}
	}

	public enum ItemType_E { COIN = 0, GEM = 1, EGG = 2 };
}
