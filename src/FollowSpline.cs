/*
 * Moves the object along a curve at a steady speed in world units. Each Update, while in-game
 * control is on, it places the object at the reparameterised curve point and eases its forward
 * toward the tangent. It then advances a normalised parameter that wraps from 1 back to 0.
 */
using UnityEngine;

public class FollowSpline : MonoBehaviour {
	
	public CurveObject curve;
	float stepSize;
	float current;
	public float followSpeed = 8.0f;
	
	float follow = 1.0f;
	
	//------------------------------------------------------------------------------------------
	public float currentPosition {
		get {	return curve.curve.length * current;		}
	}

	//------------------------------------------------------------------------------------------
	public float currentProgress {
		get { return current;		}
	}

	//------------------------------------------------------------------------------------------
	public float followFactor {
		get { return follow; 	}
		set { follow = value; }
	}
	
	//------------------------------------------------------------------------------------------
	void Start() {
		current = 0.0f;
	}
	
	//------------------------------------------------------------------------------------------
	public void Update() {
		if(!ControlHandler.IngameControl)
			return;
		
		// Change step size from speed as unit length/s
		stepSize = followFactor * followSpeed * GameSettings.speedFactor / curve.curve.length;
		
		// Recalculate approximately equal-spaced position
		float newCurrent = curve.curve.Reparameterize(current, 12);
		
		transform.position = curve.curve.Evaluate(newCurrent);
		// The blend factor of deltaTime × 5 turns the object gradually instead of snapping it to
		// the tangent.
		Vector3 fwd = Vector3.Slerp(transform.forward, curve.curve.Derivative(newCurrent), Time.deltaTime * 5.0f);
		transform.forward = fwd;
		
		// Advance unit step
		current += stepSize * Time.deltaTime;
		// The parameter wraps so the motion loops: 1.01 becomes 0.01.
		current %= 1.0f;
	}
}
