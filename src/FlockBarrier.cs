/*
 * Waits until every member of the flock is destroyed, then deactivates each ActivatedObject on
 * this object or below it.
 */
using System.Collections;
using UnityEngine;

public class FlockBarrier : MonoBehaviour
{
    public FlockCreator flock;

    IEnumerator Start()
    {
        yield return null;

        bool check = true;
        while (check)
        {
            yield return null;

            check = false;

            foreach (var m in flock.flockMembers)
            {
                // Destroyed Unity objects test false, so waiting continues while any member
                // exists, and an empty list ends it at once.
                if (m)
                {
                    check = true;
                    break;
                }
            }
        }

        RemoveBarriers();
    }

    private void RemoveBarriers()
    {
        foreach (var activatedObject in GetComponentsInChildren<ActivatedObject>())
        {
            activatedObject.Deactivate();
        }
    }
}
