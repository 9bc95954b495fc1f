using UnityEngine;

public class DebugFoam : MonoBehaviour {
	public Transform objectParent;
	public FoamGenerator foamGen;
	public Transform water;
	public bool hideObjects;
	
	// Use this for initialization
	void Awake () {
		// The water height is set before the AddFoam calls below.
		foamGen.waterHeight = water.position.y;
		
		// Each direct child's mesh renderers go to the foam generator as one group, and they can
		// be hidden afterwards.
		foreach(Transform child in objectParent)
		{
			Renderer[] carRenderers = child.GetComponentsInChildren<MeshRenderer>();
			foamGen.AddFoam(carRenderers);
			if(hideObjects==true){
				foreach(Renderer carRend in carRenderers)
				{
					carRend.enabled=false;
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
}
