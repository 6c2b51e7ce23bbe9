/*
 * Contract for objects that expose a read-only StatusMode, which may hold combined flags.
 */
using UnityEngine;

public interface StatusScript {
    StatusMode statusMode { get; }
}
