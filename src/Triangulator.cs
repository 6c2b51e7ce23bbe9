using System.Collections.Generic;
using UnityEngine;

public class TriangleSet{
	public List<int> triangles;
	
	public TriangleSet(){
		triangles = new List<int>();
	}
	
	public void AddTriangle (int indexA, int indexB, int indexC){
		triangles.Add(indexA);
		triangles.Add(indexB);
		triangles.Add(indexC);	
	}
}

/*
 * Data Structure to triangulate a polygon, does not alter external points.
 */
public class Triangulator  {	
	
	public Triangulator(Vector2[] points){
		
		m_points = new List<Vector2>(points);

	}	
	
	public int[] Triangulate()
	{
		// allocate and initialize list of Vertices in polygon
		List<int> result = new List<int>();
			
			
		
		int n = m_points.Count;
		
		if ( n < 3 )
			return result.ToArray();
			
		int[] V = new int[n];
		
		// we want a counter-clockwise polygon in V
		if ( 0.0f < Area() ){
			for (int v=0; v<n; v++)
				V[v] = v;
		}else{
			for(int v = 0; v < n; v++)
				V[v] = (n - 1) - v;
			}
	
	
		
		int nv = n;
		
		//  remove nv-2 Vertices, creating 1 triangle every time
		int count = 2*nv;   // error detection
		
		int b = 0;
		
		int vpos = nv-1;
		while(2 < nv)
		{
			// if we loop, it is probably a non-simple polygon
			if ( (count--) <= 0 ){
				return result.ToArray();
			}
			
			int u = vpos;
			if (nv <= u) u = 0;     // previous
			vpos = u+1;
			if (nv <= vpos) vpos = 0;     // new v    
			int w = vpos+1;
			if (nv <= w) w = 0;     // next	
			
			if ( Snip(u,vpos,w,nv,V) )
			{			
				int a,c;
				
				a = V[u]; 
				c = V[w];
	
				result.Add(a);
				result.Add (V[vpos]);
				result.Add(c);
				
				b++;

				
				// remove v from remaining polygon
				int s,t;
				for(s=vpos,t=vpos+1;t<nv;s++,t++){ V[s] = V[t]; }
				
				nv--;
				
				// resest error detection counter
				count = 2*nv;				
			}
		}
		
		result.Reverse();

		return result.ToArray();
	}
	
	/*
	 * Finds the area of the polygon, useful to determine 
	 * if it is in reverse order
	 */
	float Area(){
		
		int n = m_points.Count;
		float A=0.0f;
		for(int p=n-1,q=0;q<n;p=q++){
			Vector2 pval = m_points[p];
			Vector2 qval = m_points[q];	
			
			A+= pval.x*qval.y - qval.x*pval.y;
		}
		return (A*0.5f);
	}
	
	/*
	 * Takes two sides of a triangle and tests to see if there are any points
	 * interior to that triangle. If so, we cannot remove the face.
	 */
	bool Snip(int u, int v, int w, int n, int[] V)
	{
		int p;
		Vector2 A = m_points[V[u]];
		Vector2 B = m_points[V[v]];
		Vector2 C = m_points[V[w]];
		if ( float.Epsilon > (((B.x-A.x)*(C.y-A.y)) - ((B.y-A.y)*(C.x-A.x))) )
			return false;
		for (p=0;p<n;p++)
		{
			if( (p == u) || (p == v) || (p == w) )
				continue;
			Vector2 P = m_points[V[p]];
			
			if (InsideTriangle(A,B,C,P))
				return false;
		}
		return true;
	}
	
	bool InsideTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P)
	{
		float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
		float cCROSSap, bCROSScp, aCROSSbp;
		
		ax = C.x - B.x;  ay = C.y - B.y;
		bx = A.x - C.x;  by = A.y - C.y;
		cx = B.x - A.x;  cy = B.y - A.y;
		apx = P.x - A.x; apy = P.y - A.y;
		bpx = P.x - B.x; bpy = P.y - B.y;
		cpx = P.x - C.x; cpy = P.y - C.y;
		
		aCROSSbp = ax * bpy - ay * bpx;
		cCROSSap = cx * apy - cy * apx;
		bCROSScp = bx * cpy - by * cpx;
		
		return (aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f);
	}

	
	List<Vector2> m_points = new List<Vector2>();
}
