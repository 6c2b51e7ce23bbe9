/*
 * Contract for objects that are told the Eyes target they have acquired.
 */
using UnityEngine;

public interface Targeter {
    void OnTargetAcquired(Eyes target);
}
