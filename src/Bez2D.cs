/*
 * Evaluates a 2D cubic Bézier curve as a function y(x). The four points are turned into polynomial
 * coefficients once. Each query then solves x(t) = x with a few Newton steps and returns y at that
 * t. The two-point constructor fixes the ends at (0,0) and (1,1), the form that easing curves use.
 */
using UnityEngine;

internal class Bez2D {
	private float A;
	private float B;
	private float C;
	private float D;
	private float E;
	private float F;
	private float G;
	private float H;
	
	public Bez2D(Vector2 controlPoint1, Vector2 controlPoint2) {
		Init(new Vector2(0, 0), new Vector2(1, 1), controlPoint1, controlPoint2);
	}
	
	public Bez2D(Vector2 start, Vector2 end, Vector2 controlPoint1, Vector2 controlPoint2) {
		Init(start, end, controlPoint1, controlPoint2);
	}
	
	public static float bezierLengthPrecision = 100f;
	public static int refinementIterations = 5;
	public static float veryLargeNumber = 1e7f;
	
	void Init(Vector2 start, Vector2 end, Vector2 controlPoint1, Vector2 controlPoint2) {
		float x0 = start.x;
		float y0 = start.y;
		float x1 = controlPoint1.x;
		float y1 = controlPoint1.y;
		float x2 = controlPoint2.x;
		float y2 = controlPoint2.y;
		float x3 = end.x;
		float y3 = end.y;
		
		// These are power-basis coefficients, so x(t) = A t³ + B t² + C t + D. For ends (0,0) and
		// (1,1) with control x values 0.42 and 0.58, this gives A = 0.52, B = -0.78, C = 1.26 and
		// D = 0.
		A = x3 - 3 * x2 + 3 * x1 - x0;
		B = 3 * x2 - 6 * x1 + 3 * x0;
		C = 3 * x1 - 3 * x0;
		D = x0;
		
		E = y3 - 3 * y2 + 3 * y1 - y0;
		F = 3 * y2 - 6 * y1 + 3 * y0;
		G = 3 * y1 - 3 * y0;
		H = y0;
	}
	
	public float BezierFunction(float x) {
		float t = x;
		// Newton's method starting from t = x: each step subtracts the x error times dt/dx, and t
		// is clamped to [0,1]. The result is only as close as refinementIterations steps get.
		for(int i = 0; i < refinementIterations; i++) {
			float currentX = xFromT(t);
			// Where dx/dt is near zero its reciprocal blows up, so it is clamped to
			// ±veryLargeNumber; the t clamp then catches the large step.
			float inverseSlope = Mathf.Clamp(slopeFromT(t), -veryLargeNumber, veryLargeNumber);
			t -= (currentX - x) * inverseSlope;
			t = Mathf.Clamp(t, 0, 1);
		}
		return yFromT(t);
	}
	
	/// <summary>
	/// Returns dt/dx, the reciprocal of the x derivative, not dy/dx; it is infinite where that
	/// derivative is zero.
	/// </summary>
	public float slopeFromT(float t) {
		return 1 / (3 * A * t * t + 2 * B * t + C);
	}
	
	public float xFromT(float t) {
		return A * (t * t * t) + B * (t * t) + C * t + D;
	}
	
	public float yFromT(float t) {
		return E * (t * t * t) + F * (t * t) + G * t + H;
	}
}
