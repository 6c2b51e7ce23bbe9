/*
 * Holds serializable layout settings and converts a pixel rect from one context rect to another.
 * ConvertRectToNewContext first moves the rect so its anchor point keeps the same relative place
 * in the new context. It then scales the size around that anchor by a factor chosen from the
 * aspect type.
 */
using System;
using UnityEngine;

[System.Serializable]
public class AnchorSettings {
	public PivotType anchorType = PivotType.fixedAlign;
	public Vector2 anchorPoint = new Vector2(0.5f, 0.5f); // Normalized rect coordinates for the anchor.
}

[System.Serializable]
public class AspectSettings {
	public AspectType aspectType = AspectType.scaleWidth;
}
#region other classes
[System.Serializable]
public class Aspect {
	public AnchorSettings anchor = new AnchorSettings();
	public AspectSettings aspect = new AspectSettings();
	
	/// <summary>
	/// Maps a point into bbx-relative coordinates, 0 at its min corner and 1 at its max;
	/// TransformFromRect is the inverse.
	/// </summary>
	public static Vector2 TransformToRect(Vector2 vec, Rect bbx) {
		return new Vector2 (
			(vec.x - bbx.x) / bbx.width,
			(vec.y - bbx.y) / bbx.height
		);
	}
	public static Vector2 TransformFromRect(Vector2 vec, Rect bbx) {
		return new Vector2 (
			bbx.x + vec.x * bbx.width,
			bbx.y + vec.y * bbx.height
		);
	}
	
	/// <summary>
	/// For anchor (0.5,0.5) on pixel rect (100,100,200,100) the point is (200,150). In an 800×600
	/// context that is (0.25,0.25), which in 1600×1200 is (400,300), so the offset is (200,150).
	/// </summary>
	public Vector2 GetAnchorPointOffset(Rect oldPixelRect, Rect oldContext, Rect newContext) {
		Vector2 init = TransformFromRect(anchor.anchorPoint, oldPixelRect);
		Vector2 new1 = TransformToRect(init, oldContext);
		new1 = TransformFromRect(new1, newContext);
		return new1 - init;
	}
	
	/// <summary>
	/// scaleWidth and scaleHeight give a uniform factor, keeping the aspect ratio; for scaleWidth,
	/// y = (w·sx/(w/h))/h = sx. scaleWithResolution scales each axis on its own, and keepPixelSize
	/// leaves the size alone.
	/// </summary>
	Vector2 GetScaleMultiplier(AspectType type, Rect oldPixelRect, Rect oldContext, Rect newContext) {
		Vector2 ret = new Vector2(1,1);
		float oldAspectRatio = oldPixelRect.width / oldPixelRect.height;
		switch(type) {
		case AspectType.scaleWithResolution:
			ret.x = newContext.width / oldContext.width;
			ret.y = newContext.height / oldContext.height;
			break;
			
		case AspectType.keepPixelSize:
			// Do nothing; scale is already (1,1)
			break;
			
		case AspectType.scaleWidth:
			ret.x = newContext.width / oldContext.width;
			ret.y = (oldPixelRect.width * ret.x / oldAspectRatio) / oldPixelRect.height;
			break;
			
		case AspectType.scaleHeight:
			ret.y = newContext.height / oldContext.height;
			ret.x = (oldPixelRect.height * ret.y * oldAspectRatio) / (oldPixelRect.width);
			break;
		}
		return ret;
	}
	
	Rect ScaleAroundAnchor(Rect r, Vector2 scale) {
		// Shifting the origin by the anchor fraction of the size change keeps the anchor point
		// fixed. For anchor x 0.5, width 200 and scale 2, the rect moves left 100 and grows to
		// 400.
		r.x -= anchor.anchorPoint.x * (r.width * (scale.x - 1)); // ugh can't shorthand structs
		r.y -= anchor.anchorPoint.y * (r.height * (scale.y - 1));
		r.width *= scale.x;
		r.height *= scale.y;
		return r;
	}
	
	public Rect ConvertRectToNewContext(Rect oldPixelRect, Rect oldContext, Rect newContext) {
		Rect pix = oldPixelRect;
		Vector2 offset = GetAnchorPointOffset(oldPixelRect, oldContext, newContext);
		pix.x += offset.x;
		pix.y += offset.y;
		
		Vector2 scaler = GetScaleMultiplier(aspect.aspectType, oldPixelRect, oldContext, newContext);
		
		pix = ScaleAroundAnchor(pix, scaler);
		
		return pix;
	}
}

/// <summary>
/// Rotation settings made of a pivot type, a pivot in normalized rect coordinates, and an angle.
/// </summary>
[System.Serializable]
public class RotationSettings {
	public PivotType type = PivotType.fixedAlign;
	public Vector2 pivot = new Vector2(0.5f, 0.5f);
	public float angle;
}

#endregion
