/*
 * Holds a projectile's source, target and damage, and turns off physics collisions between the
 * projectile's colliders and a given collider or every collider under a given object. The
 * GameObject overload pairs each of that object's colliders with each of the projectile's,
 * skipping a collider paired with itself.
 */
using UnityEngine;

public class BulletBase : MonoBehaviour, Bullet {
	private GameObject _source;
	public GameObject source {
		get {
			return _source;
		}
		set {
			_source = value;
		}
	}

	private GameObject _target;
	public GameObject target {
		get {
			return _target;
		}
		set {
			_target = value;
		}
	}

	private float _damage;
	public float damage {
		get {
			return _damage;
		}
		set {
			_damage = value;
		}
	}

	public void Ignore (Collider c) {
		if(c != null) {
			foreach (var item in GetComponentsInChildren<Collider>()) {
				Physics.IgnoreCollision(item, c);
			}
		}
	}

	public void Ignore (GameObject go) {
		var g2columns = GetComponentsInChildren<Collider>();
		var columns = go.GetComponentsInChildren<Collider>();

		foreach (var item in columns) {
			foreach (var j in g2columns) {
				if(item != j) {
					Physics.IgnoreCollision(item, j);
				}
			}
		}
	}

	// Stops a projectile's flight; a bullet that does not fly has nothing to stop.
	public virtual void Abort() {
	}
}
