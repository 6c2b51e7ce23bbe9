/*
 * Holds one static flag for whether in-game controls are active. The AI leash is updated only when
 * the value actually changes: AI objects are forced leashed while controls are off and released
 * when they come back on.
 */
using UnityEngine;

public class ControlHandler : MonoBehaviour {
	
	protected static bool ingameControl = true;
	
	public static bool IngameControl{
		get{return ingameControl;}
	}
	
	public static void SetIngameControls( bool state ){
		if(ingameControl != state){
			ingameControl = state;
			if(ingameControl){
				AIObject.ForceAllLeashed( false );
			}else{
				AIObject.ForceAllLeashed( true );
			}
		}
	}
}
