using UnityEngine;

/// <summary>
/// Serializable so arrays of these can be edited in the Inspector.
/// </summary>
[System.Serializable]
public class CARPROPERTIES 
{
	public string elementName;
	public CARS carName;
	public float rarity;
	
	//	ref to the prefab
	public GameObject carBody;
	
	// special properties each car has
	public float topSpeed = 4;
	public float minSpeed = 2;
	
	public float accelTime = 5;
	public float decelTime = 2.5f;
	
	public float topTurnSpeed = 120;
	public float grip = 0.15f;
	
	public float correction = 0.06f;
	
	
	// special collider for car
	public BoxCollider carCollider;
	
	// special color pallet for each car body
	public Color[] carColors;
	/// <summary>
	/// Public but hidden from the Inspector, so it is not edited there.
	/// </summary>
	[HideInInspector]
	public Renderer carBodyRenderer;
	
	
	// special material to have their body
	public int[] alternateMaterialIndex = new int[0];


    // special front wheels
    public Transform[] frontWheels;


    // car sound types, so they can have their own params to hook up
    // to engines and stuff
    public CarSoundType carSoundType;
}
