/*
 * Handles one blast when the object starts: plays a random sound at a random pitch, then finds
 * every collider within range. If any of them is on the cover layer, colliders on other layers are
 * skipped when a line from the blast to them hits that layer. Remaining colliders not masked out
 * get an explosion force, and close ones also receive OnExplode. Finally it throws debris copies
 * in random directions.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {
	public LayerMask ignoreLayers;
	public AudioClip explosionSound;
	public float shakePower = 250;
	public float shakeMaxAmplitude = 2;
	public string coverLayerName = "Obstacle";
	public GameObject debrisPrefab;
	public int numberOfDebris = 7;
	public float range = 8;
	public float physicsPower = 300;
	public float damage = 20;
	
	private float minPitch = 0.8f;
	private float maxPitch = 1.2f;
	
	public string[] explosionSounds = new string[] {"explosiongeneric1", "explosiongeneric2", "explosiongeneric3"};
	
	void Start() {
		string selectedSound = (string)Utils.PickRandom(explosionSounds);
		
		ManagedClip clip = ManagedAudio.GetClip(selectedSound);
		clip.PlayOnce(transform.position, clip.desiredVolume, Random.Range(minPitch, maxPitch));
		
		Collider[] cols = Physics.OverlapSphere(transform.position, range);

		bool cover = false;
		int obstacleLayer = LayerMask.NameToLayer(coverLayerName);
		// Cover only matters when an obstacle is inside the sphere, which saves a linecast per
		// collider otherwise.
		foreach (Collider col in cols) {
			if (col.gameObject.layer == obstacleLayer) {
				cover = true;
				break;
			}
		}
		
		foreach (Collider col in cols) {
			if (cover && col.gameObject.layer != obstacleLayer) {
				if (Physics.Linecast(transform.position, col.transform.position, Utils.GetLayer(obstacleLayer))) {
					continue;
				}
			}
			// The value from Utils.GetLayer is ANDed with the ignoreLayers mask; any shared bit
			// skips the collider.
			if ((((int)Utils.GetLayer(col.gameObject.layer)) & ignoreLayers.value) != 0) {
				continue;
			}
			
			Rigidbody rb = col.attachedRigidbody;
			if (rb != null) {
				// The final argument is the upwards modifier, lifting the push point below each
				// body.
				rb.AddExplosionForce(physicsPower, transform.position, range, 5);
			}
			// With range 8, OnExplode goes only to colliders closer than 3.2.
			if (Vector3.Distance(transform.position, col.transform.position) < range/2.5f) {
				col.transform.SendMessageUpwards("OnExplode", null, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		for (int i = 0; i < numberOfDebris; i++) {
			GameObject debris = (GameObject)Instantiate(debrisPrefab, transform.position, Quaternion.identity);
			debris.rigidbody.AddForce(Random.onUnitSphere * 700);
			debris.rigidbody.AddTorque(Random.onUnitSphere * 70);
		}
	}
}
