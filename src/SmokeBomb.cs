/*
 * Release detaches the bomb and launches it along the source's forward at power, plus half power
 * upward. Once armed, its first collision outside ignoreLayers plays two sounds and spawns the
 * explode and smoke prefabs. It then destroys itself.
 */
using UnityEngine;

public class SmokeBomb : BulletBase {
	public LayerMask ignoreLayers;
	public float power;

	public GameObject explode, smoke;

	bool armed;

	void Release() {
		armed = true;
		transform.parent = null;
		rigidbody.velocity = source.transform.forward * power + Vector3.up*power*0.5f;
	}

	void OnCollisionEnter(Collision c) {
		if(armed && ((Utils.GetLayer(c.gameObject.layer) & ignoreLayers) == 0))
			Explode();
	}

	void Explode() {
		var snd = ManagedAudio.GetClip("smokegrenadeimpactonfloor");
		snd.PlayOnce(transform.position);
		snd = ManagedAudio.GetClip("smokegrenadeturnedon");
		snd.PlayOnce(transform.position);

		Instantiate(explode, transform.position, Quaternion.identity);
		Instantiate(smoke, transform.position, Quaternion.identity);
		Utils.SafeDestroy(gameObject);
	}
}
