/*
 * Passes a HitByBullet message on as OnHit to this object's components.
 */
using UnityEngine;

public class Flash : MonoBehaviour
{
    private void HitByBullet()
    {
        SendMessage("OnHit");
    }
}
