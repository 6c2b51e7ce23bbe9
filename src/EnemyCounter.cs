/*
 * Caps live enemies per type and simultaneous attacks. The counts stay right only if each Add is
 * matched by a Remove and each StartAttack by an EndAttack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TypeBasket
{
    public EnemyType type;
    public int maximum;
}

public class EnemyCounter : MonoBehaviour
{
    public List<TypeBasket> types;
    public int maxAttacks = 1;

    private Dictionary<EnemyType,int> baskets;
    private Dictionary<EnemyType,int> maximums;
    private int attackSpots;

    private void Awake()
    {
        baskets = new Dictionary<EnemyType, int>(types.Count);
        maximums = new Dictionary<EnemyType, int>(types.Count);
        foreach(var kvp in types)
        {
            // Dictionary.Add throws if a type is listed twice in types.
            baskets.Add(kvp.type,0);
            // The maximum is scaled by the space-mission modifier and rounded up, e.g. 5 × 0.5 =
            // 2.5 gives 3.
            int quantity = Mathf.CeilToInt(GameSettings.GetSpaceMissionEnemyCountModifier() * kvp.maximum);
            maximums.Add(kvp.type,quantity);
        }
    }

    public bool CanAdd(EnemyType t)
    {
        // A type missing from types throws KeyNotFoundException here, in Add and in Remove.
        return baskets[t] < maximums[t];
    }

    public void Add(EnemyType t)
    {
        baskets[t]++;
    }

    public void Remove(EnemyType t)
    {
        baskets[t]--;
    }

    public bool CanAttack()
    {
        return attackSpots < maxAttacks;
    }

    public void StartAttack()
    {
        attackSpots++;
    }

    public void EndAttack()
    {
        attackSpots--;
    }
}
