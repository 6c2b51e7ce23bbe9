/*
 * Activatable light effect. When it is on, the lights get a base intensity, the listed renderers
 * show, the intensity pulses in a repeating sine wave and the object can spin about an axis. When
 * it is off, the lights drop to zero and everything stops. It can also recolour all lights and
 * cone materials at start.
 */
using UnityEngine;
using System.Collections;

public class StrobeLight : ActivatedObject {
	public Light[] lights;
	public GameObject[] lightCones;
	public Color lightColor;
	public bool overrideLightColors = false;
	public Renderer[] renderers;
	
	public bool rotate = false;
	public Vector3 axis;
	
	private bool rotateOnUpdate;

	public float speed = 2;
	public bool pulsate = true;
	public float baseIntensity = 1;
	public float amplitude = 0.5f;

	private void Start()
	{
		if (lights == null) lights = GetComponentsInChildren<Light>();
			
		if (overrideLightColors) {
			// set all sub lights color
			foreach (Light l in lights) {
				l.color = lightColor;
			}
			
			// set all lightcones color
			if (lightCones.Length > 0){
				foreach (GameObject l in lightCones) {
					// renderer.material gives this cone its own material copy, so other objects
					// sharing the asset keep their colour.
					Material m = l.renderer.material;
					m.color = lightColor;
				}
			}
		}
		
		if (activated) SetLightsActive(true);
	}
	
	protected override void OnActivate ()
	{
		// If activated is already set when this runs, the light switches off instead of lighting
		// up.
		if (activated) Deactivate();
		else         SetLightsActive(true);
	}

	protected override void OnDeactivate ()
	{
		SetLightsActive(false);	
		rotateOnUpdate = false;
	}
	
	private void SetLightsActive(bool setactive)
	{
		foreach (Light light in lights) {
			light.intensity = 0;
			if (setactive) {
				light.intensity = baseIntensity;
			}
		}
		
		foreach (Renderer r in renderers) {
			r.enabled = setactive;
		}
		
		rotateOnUpdate = setactive && rotate;
		
		// Started and stopped by name, so StopCoroutine("Pulse") can end it.
		if (setactive) StartCoroutine("Pulse");
		else StopCoroutine("Pulse");
	}
	
	/// <summary>
	/// Runs one full sine cycle every speed seconds, then restarts itself. With a base of 1 and an
	/// amplitude of 0.5, the intensity swings between 0.5 and 1.5.
	/// </summary>
	private IEnumerator Pulse()
	{
		if (!pulsate) yield break;
		
		Timer timer = new Timer(speed);
		
		while (timer) {
			float rad = timer.progress * Mathf.PI * 2;
			float sine = Mathf.Sin(rad);
			
			foreach (Light lig in lights) {
				lig.intensity = baseIntensity + (amplitude * sine);
			}
			
			yield return null;
		}
		
		StartCoroutine("Pulse");
	}
	
	
	private void Update()
	{
		// speed also sets the spin, at 180 × speed degrees per second scaled by axis. With speed 2
		// and a unit axis that is 360°/s, and the same value gives a 2 s pulse.
		if (rotateOnUpdate) transform.Rotate(axis * (speed*180f*Time.deltaTime));
	}
}
