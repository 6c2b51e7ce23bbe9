/*
 * Picks one of several inspector-assigned assets at random, weighted by each entry's odds value.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class OddsItem {
    public Object item;
    public float odds;
}

[System.Serializable]
public class OddsList {
    public List<OddsItem> items;

    public T GetItem<T>() where T : Object {
        if (items == null) {
            return null;
        }

        // Walks a running sum of odds and returns the first entry whose sum exceeds a roll in [0,
        // 1). With odds 0.2 and 0.5, a roll of 0.6 gives the second entry, and a roll of 0.8 gives
        // null because the sums never exceed it.
        float n = Random.value;
        float odds = 0;
        foreach (var item in items) {
            odds += item.odds;

            if (n < odds) {
                return (T)item.item; // will break if wrong type put in inspector, but whatever
            }
        }

        return null;
    }
}
