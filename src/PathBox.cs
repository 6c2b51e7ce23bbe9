/*
 * Builds a bounding box around every curve point, in edit mode as well as in play.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class PathBox : MonoBehaviour {
	
	public Bounds bbx;
	
	void Awake() {
		bbx = Utils.GetEmptyBox();
		foreach(PointHandle p in GetComponent<CurveObject>().points)
			bbx.Encapsulate(p.position);
	}
}
