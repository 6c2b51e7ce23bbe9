/*
 * A Unity component that holds the per-object state a navigation system reads and writes: the
 * current polygon and meshes, position, travel layers, and the active and reachable flags. It
 * computes no navigation itself; other scripts set currentPolygon and the meshes and read them
 * back. The transform is cached on first use, and destruction clears the active flag.
 */
using UnityEngine;

public class NavigatorBase : MonoBehaviour, AStarTraveller, Navigator {

    //Private
    private Transform _cached;
    private NavigationPolygon _currentPolygon;
    private NavigationMesh _currentMesh;
    private NavigationMesh _ownerMesh;
    private bool _active = false;

    //Accessible on inspector
    public bool _forceOnMesh;
    /// <summary>
    /// Bitmask tested against each polygon's blockLayers. The default 0 shares no bit with any
    /// mask, so such a navigator is never blocked.
    /// </summary>
    public int _travelLayers = 0;
    private bool _reachable = true;

    public string objectName {
        get {
            return name;
        }
    }

    /// <summary>
    /// Looks up transform once and reuses it after that.
    /// </summary>
    protected Transform cachedTransform {
        get {
            if (_cached == null) {
                _cached = transform;
            }
            return _cached;
        }
    }

    //Navigation is maintained and updated by whatever script calls the Navigator base
    public NavigationPolygon currentPolygon {
        get {
            // Reports null when the stored polygon has lost its owner mesh, so callers never
            // receive a detached polygon.
            if (_currentPolygon == null || _currentPolygon.owner == null) {
                return null;
            }
            return _currentPolygon;
        }
        set {
            _currentPolygon = value;
        }
    }

    public NavigationMesh currentMesh {
        get {
            return _currentMesh;
        }
        set {
            _currentMesh = value;
        }
    }

    public NavigationMesh ownerMesh {
        get {
            return _ownerMesh;
        }
        set {
            _ownerMesh = value;
        }
    }

    //Cached navigation properties to avoid lots of recaching of meshes
    public Vector3 position {
        get {
            return cachedTransform.position;
        }
        set {
            cachedTransform.position = value;
        }
    }

    public bool forceOnMesh {
        get {
            return _forceOnMesh;
        }
        set {
            _forceOnMesh = value;
        }
    }

    public bool isActive {
        get {
            // A destroyed Unity object converts to false, so a destroyed navigator reads as
            // inactive whatever _active holds.
            return this && _active;
        }
        set {
            _active = value;
        }
    }

    public bool isReachable {
        get {
            // Uses the same destroyed-object check as isActive.
            return this && _reachable;
        }
        set {
            _reachable = value;
        }
    }

    public GameObject connectedGameObject {
        get {
            return gameObject;
        }
    }
    
    public Transform connectedTransform {
        get {
            return cachedTransform;
        }
    }
    
    
    public int travelLayers {
        get {
            return _travelLayers;
        }
        set {
            _travelLayers = value;
        }
    }
    
    /// <summary>
    /// Clears the flag on destruction, so code polling isActive stops using this navigator.
    /// </summary>
    void OnDestroy() {
        //call navigator to deactivate self
        isActive = false;
    }
}
