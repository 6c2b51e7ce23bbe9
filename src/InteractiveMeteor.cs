/*
 * An asteroid that drifts and spins once its path segment activates it, and breaks when the player
 * hits it. SetActive, which PathSegment broadcasts, builds the asteroid visual from AstroidFactory
 * on first use. It then starts or stops the Run coroutine, and deactivation also restores the
 * starting pose and re-enables the children. HitByPlayer plays a random break sound. After the
 * child HitFlash finishes, it spawns an explosion whose debris uses this asteroid's material and
 * hides the meteor's children.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InteractiveMeteor : MonoBehaviour
{
    public Vector3 moveDirection;
    public float speed;
    public float rotationSpeed;
    public GameObject explodePrefab;
    
    private Vector3 start;
    private Vector3 axis;
    private Vector3 realDir;
    private float realSpeed;
    private Transform trans;
    private Quaternion rot;
    private bool initialized = false;
    private Material material;
    string[] breakSounds = new string[] { "playerhitasteroid1", "playerhitasteroid2", "playerhitasteroid3" };
    private List<ManagedClip> _breakSounds;

    private void Initialize()
    {
        // start and rot are captured only at the first SetActive, so Reset always returns to that
        // first pose.
        if(!initialized)
        {
            trans = transform;
            start = transform.position;
            rot = transform.rotation;
            axis = Random.onUnitSphere;
            initialized = true;
            var _asteroid = AstroidFactory.GetRandomAstroid(transform.position, transform.rotation);
            // Parenting the asteroid makes it one of the children that Reset re-enables and
            // DisableObject hides.
            _asteroid.transform.parent = transform;
            // The material is read from the child renderer after the asteroid is attached, so
            // debris can later copy the random asteroid's look.
            material = GetComponentInChildren<Renderer>().material;
            _breakSounds = new List<ManagedClip>();
            foreach (var s in breakSounds)
            {
                _breakSounds.Add(ManagedAudio.GetClip(s));
            }
        }
    }

    void Reset()
    {
        foreach(Transform t in transform)
        {
            t.gameObject.SetActiveRecursively(true);
        }
        transform.position = start;
        transform.rotation = rot;
        // The direction is recomputed from the restored rotation, because Run may have spun the
        // transform.
        realDir = transform.TransformDirection(moveDirection.normalized);
    }

    public void HitByPlayer(GameObject player)
    {
        ((ManagedClip)Utils.PickRandom(_breakSounds.ToArray())).PlayOnce(transform.position);
        StartCoroutine("DisableObject");
    }

    IEnumerator DisableObject()
    {
        // The meteor waits for the hit flash to finish before it is replaced by the explosion.
        yield return GetComponentInChildren<HitFlash>().WaitForCleanup();
        var expl = (GameObject)Instantiate(explodePrefab, transform.position, transform.rotation);

        var rens = expl.GetComponentsInChildren<Renderer>();
        foreach(var r in rens)
        {
            // Only renderers tagged Debris take the asteroid's material. Other parts of the
            // explosion keep their own.
            if(r.tag == "Debris")
            {
                r.sharedMaterial = material;
            }
        }
        foreach(Transform t in transform)
        {
            t.gameObject.SetActiveRecursively(false);
        }
    }

    void SetActive(bool to)
    {
        Initialize();
        realSpeed = speed;
        // Speed and direction are copied at each activation, with the direction taken from the
        // current rotation.
        realDir = transform.TransformDirection(moveDirection.normalized);
        if(to)
        {
            StartCoroutine("Run");
        }
        else
        {
            Reset();
            StopCoroutine("Run");
        }
    }

    IEnumerator Run()
    {
        while(true)
        {
            // Run uses trans cached in Initialize, which SetActive always calls before starting
            // Run.
            trans.position += realDir * realSpeed * Time.deltaTime;
            trans.Rotate(axis * rotationSpeed * Time.deltaTime);
            yield return null;
        }
    }

    void OnDrawGizmosSelected()
    {
        if(Application.isPlaying)
        {
            // In play mode the gizmo shows the live direction and speed. In the editor it is
            // derived from the public fields.
            Gizmos.DrawLine(transform.position, transform.position + realDir * realSpeed * 2f);
        }
        else
        {
            Gizmos.DrawLine(transform.position, transform.position + transform.TransformDirection(moveDirection.normalized) * speed * 2f);
        }
    }
}
