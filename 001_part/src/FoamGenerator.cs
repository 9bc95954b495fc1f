using UnityEngine;

/// <summary>
/// Puts foam where things meet the sea: a foam point at water height under every renderer that
/// reaches the water, and the rock foam meshes of coast road blocks.
/// </summary>
[System.Serializable]
public class FoamGenerator : MonoBehaviour
{
	public float waterHeight;
	public Material foamMaterial;

	public virtual void AddFoam(Renderer[] renderers)
	{
		foreach (Renderer rend in renderers)
		{
			Bounds bounds = rend.bounds;
			// Only objects that cross the water surface get foam.
			if (bounds.min.y > waterHeight || bounds.max.y < waterHeight)
			{
				continue;
			}
			GameObject foam = new GameObject("Foam");
			foam.transform.position = new Vector3(bounds.center.x, waterHeight, bounds.center.z);
			foam.transform.SetParent(rend.transform, true);
		}
	}

	public virtual void AddRockFoam(GameObject road, Mesh foamMesh, float height)
	{
		// The foam mesh is laid out in the road block's space, lifted to the water surface.
		GameObject foam = new GameObject("RockFoam");
		foam.transform.SetParent(road.transform, false);
		foam.transform.position = new Vector3(road.transform.position.x, height, road.transform.position.z);
		foam.AddComponent<MeshFilter>().mesh = foamMesh;
		foam.AddComponent<MeshRenderer>().sharedMaterial = foamMaterial;
	}
}
