/*
 * Gives static access to one scene instance holding asteroid prefabs and low- and high-resolution
 * mesh and material combos, returning a random prefab copy or a random combo with a random scale.
 */
using UnityEngine;
using System;

[Serializable]
public class AstroidCombo
{
	public Mesh mesh;
	public Material material;
	public float minScale;
	public float maxScale;
}

public class AstroidFactory : MonoBehaviour
{
	public AstroidCombo[] astroidLowResMeshes;
	public AstroidCombo[] astroidHighResMeshes;
	public GameObject[] astroidPrefabs;
	
	/// <summary>
	/// Set in Awake and read by every static method, so those need an AstroidFactory to have woken
	/// first, and the last one to wake replaces earlier ones.
	/// </summary>
	static AstroidFactory instance;
	void Awake()
	{
		instance = this;
	}
	
	public static GameObject GetRandomAstroid(Vector3 pos, Quaternion rot)
	{
		return (GameObject) Instantiate((GameObject) instance.astroidPrefabs.PickRandom(),pos,rot);
	}
	
	public static void GetRandomLowRes(out Mesh m, out Material mat, out Vector3 randomScale)
	{
		GetRandom(instance.astroidLowResMeshes,out m,out mat,out randomScale);
	}
	
	public static void GetRandomHighRes(out Mesh m, out Material mat, out Vector3 randomScale)
	{
		GetRandom(instance.astroidHighResMeshes,out m,out mat,out randomScale);
	}
	
	static void GetRandom(AstroidCombo[] from, out Mesh m, out Material mat, out Vector3 randomScale)
	{
		var combo = (AstroidCombo) from.PickRandom();
		m = combo.mesh;
		mat = combo.material;
		// A single random value between minScale and maxScale is passed to Utils.VectorXYZ, e.g.
		// min 1 and max 3 may yield 2.4.
		randomScale = Utils.VectorXYZ(UnityEngine.Random.Range(combo.minScale,combo.maxScale));
	}
}
