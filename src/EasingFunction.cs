/*
 * Wraps a Bez2D curve from (0,0) to (1,1) as an easing function that maps progress to an eased
 * value. The static presets differ only in their two control points.
 */
using UnityEngine;

public class EasingFunction {
	Bez2D curve;
	
	public static readonly EasingFunction easeOut = new EasingFunction(
		new Vector2( 0.40f, 0.90f ),
		new Vector2( 0.50f, 0.90f )
		);
	
	public static readonly EasingFunction easeIn = new EasingFunction(
		new Vector2( 0.90f, 0.40f ),
		new Vector2( 0.90f, 0.50f )
		);
	
	public static readonly EasingFunction easeInOut = new EasingFunction(
		new Vector2( 0.42f, 0.00f ),
		new Vector2( 0.58f, 1.00f )
		);
	
	public static readonly EasingFunction easeInOutMild = new EasingFunction(
		new Vector2( 0.10f, 0.00f ),
		new Vector2( 0.90f, 1.00f )
		);
	
	public EasingFunction(Vector2 control1, Vector2 control2) {
		curve = new Bez2D(control1, control2);
	}
	
	/// <summary>
	/// Input outside 0 to 1 gives the end values 0 or 1, because the curve clamps t.
	/// </summary>
	public float Ease(float val) {
		return curve.BezierFunction(val);
	}
}
