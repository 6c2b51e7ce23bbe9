/*
 * Spawns a copy of the prefab as its child, attaches itself to the tagged player, waits half a
 * second, then homes in on the player and destroys itself within 0.1 units.
 */
using System.Collections;
using UnityEngine;

public class BonusObject : MonoBehaviour
{
    public GameObject prefab;
    public float speed = 10;

    private Transform player;

    private IEnumerator Start()
    {
        var go = (GameObject)Instantiate(prefab,Vector3.zero,Quaternion.identity);

        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
        player = GameObject.FindWithTag("Player").transform;

        // Once parented, localPosition is relative to the player, so the lerp toward zero follows
        // them as they move.
        transform.parent = player;

        var t = new Timer(0.5f);
        while (t)
            yield return null;

        while ((transform.position - player.position).magnitude > 0.1f)
        {
            // Each frame covers speed times deltaTime of the remaining offset, so it slows near
            // the end; at speed 10 and 60 fps that is about a sixth.
            transform.localPosition = Vector3.Lerp(transform.localPosition,Vector3.zero,Time.deltaTime * speed);
            yield return null;
        }
        
        Utils.SafeDestroy(gameObject);
    }
}
