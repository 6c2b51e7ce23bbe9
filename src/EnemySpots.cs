/*
 * Hands out fixed positions on a grid so that no two callers hold the same spot at once. Awake
 * builds xDiv × yDiv points, shifts the points with odd j by half a step, and scales them to span
 * ±size. GetRandomSpot moves a random free spot into a per-caller record. AbandonSpot puts that
 * caller's spot back into the free list.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemySpots : MonoBehaviour
{
    public Vector2 size = new Vector2(8f, 6f);
    public int xDiv = 8;
    public int yDiv = 5;
    private List<Vector2> spots;
    
    private Dictionary<object, Vector2> taken;

    void Awake()
    {
        taken = new Dictionary<object, Vector2>();
        spots = new List<Vector2>(xDiv * yDiv);
        for(var i = 0; i < xDiv; i++)
        {
            for(var j = 0; j < yDiv; j++)
            {
                // Indices are mapped onto 0..1. Points with odd j are pushed by 0.5 / yDiv. With
                // yDiv 5, j = 1 sits at 0.35 instead of 0.25.
                spots.Add(new Vector2(i / (xDiv - 1f), j / (yDiv - 1f) + ((j % 2 > 0) ? (0.5f / yDiv) : 0f)));
            }
        }
        for(var c = 0; c < spots.Count; c++)
        {
            // Maps 0..1 onto -size..+size. For example, x 0.5 with size.x 8 becomes 0.
            spots[c] = new Vector2(spots[c].x * size.x * 2f - size.x, spots[c].y * size.y * 2f - size.y);
        }
    }

    public bool GetRandomSpot(object caller, out Vector2 spot)
    {
        spot = Vector2.zero;
        if(spots.Count <= 0)
        {
            return false;
        }
        // The new spot is drawn before the caller's old spot is returned, so a caller never gets
        // its previous spot back on the same call.
        spot = Utils.PickRandomAndRemove(spots);
        if(taken.ContainsKey(caller))
        {
            spots.Add(taken[caller]);
            taken.Remove(caller);
        }
        taken.Add(caller, spot);
        return true;
    }

    public void AbandonSpot(object caller)
    {
        if(taken.ContainsKey(caller))
        {
            spots.Add(taken[caller]);
            taken.Remove(caller);
        }
    }
}
