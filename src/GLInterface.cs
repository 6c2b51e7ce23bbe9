/*
 * Empty subclass of Interface; it adds no members or behavior.
 */
using UnityEngine;

public class GLInterface : Interface
{
}
