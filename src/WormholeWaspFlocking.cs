/*
 * Exposes the position, desired velocity and influence radius a flock reads, while both force
 * callbacks do nothing, so nothing here changes velocityVector.
 */
using UnityEngine;

public class WormholeWaspFlocking : MonoBehaviour, FlockMember {
	Transform _cached;

	protected Transform cachedTransform {
		get {
			if (_cached == null) {
				_cached = transform;
			}

			return _cached;
		}
	}

	public Vector3 position {
		get {
			return cachedTransform.position;
		}
		set {
			cachedTransform.position = value;
		}
	}

	Vector3 velocityVector;

	public Vector3 desiredVelocity {
		get {
			return velocityVector;
		}
	}

	public float influenceRadius = 2.5f;

	public float influenceRange {
		get {
			return influenceRadius;
		}
	}

	bool _active;
	public bool isActive {
		get {
			// Unity's implicit bool on this is false once the component is destroyed, so a
			// destroyed member reads as inactive.
			return this && _active;
		}
		set {
			_active = value;
		}
	}

	public void ApplyQueueForce(Vector3 force) {
	}

	public void ApplyRepulseForce(Vector3 force) {
	}
}
