using UnityEngine;

public class MechlockPlayer : MonoBehaviour {
    public Mechlock mechlock;
    private MechlockBeam[] beams;
    public float radius = 5;
    protected Vector3 v = Vector3.zero;
    public float force = 40;
    
    private void Start() {
        beams = (MechlockBeam[]) FindObjectsOfType(typeof(MechlockBeam));
    }
    
    private void OnCollisionEnter(Collision c) {
        mechlock.sounds.Play(MechlockSounds.Sound.HitBumper);
    }
    
    private void Update() {
        if (Mechlock.state != Mechlock.State.GetReady) {
            rigidbody.AddForce(new Vector3(Input.GetAxis("Horizontal"), 0, 
                                           Input.GetAxis("Vertical")).normalized * force);
        }
        
        if (Mechlock.state == Mechlock.State.Playing) {
            Vector3 p = gameObject.transform.position;
            
            // Determine whether the player has breached or is about to breach
            // a light beam.
            foreach (MechlockBeam b in beams) {
                if (b.Sounding)
                    continue;
                
                Vector3 o = b.alarm.transform.position;
                Vector3 d = b.alarm.transform.rotation * new Vector3(0, -1, 0);
                Vector3 n, m;
                Plane l = new Plane(d.normalized, o); // plane containing the light cone axis
                
                bool t = false;
                if (Mathf.Abs(l.GetDistanceToPoint(p)) - radius < b.range) {
                    // construct plane containing origin of the light beam,
                    // which is perpendicular to both 'm' and 'o' (plane of the
                    // cross-section of the cone)
                    Utils.ComputeOrthonormalBasis(d, out n, out m);
                    Plane a = new Plane(n.normalized, o);
                    Plane u = new Plane(m.normalized, o);
                    
                    // calculate distance from origin of the light beam to this point in the x-z plane, 
                    // which will be the horizontal component of a vector pointing from the origin to the
                    // character's location.
                    float x = (o - p).magnitude;
                    
                    // calculate distance from the center axis of the light beam, 
                    // which will be the horizontal component of a vector pointing 
                    // to the point along the light beam's plane normal dependent on the
                    // distance form the origin.
                    float y = new Vector2(a.GetDistanceToPoint(p), u.GetDistanceToPoint(p)).magnitude;
                    
                    // determine smallest angle against the 'horizontal axis' that 
                    // determines whether the character is within bounds of the 
                    // light beam.
                    float z = Mathf.Sin(b.fieldOfView * Mathf.Deg2Rad);
                    
                    if ((y - radius) < (x * z)) {
                        t = true;
                        b.Activate(b.LenienceAtDistance(Mathf.Abs(l.GetDistanceToPoint(p))));
                    }
                }
                
                if (!t) {
                    b.Deactivate();
                }
            }
            
            for (int i = 0; i < mechlock.numLocks; i++) {
                float f = Vector3.Distance(mechlock.locks[i].gameObject.transform.position, 
                                           gameObject.transform.position);
                if (f - mechlock.locks[i].radius <= 0) {
                    mechlock.HitLock(i);
                }
            }
        }
    }
}
