using UnityEngine;

// Drives a traffic car (carSystem, a car with trafficCar set) along a lane: waypointArray holds the
// lane's points from the road's start to its end, currentPathPercent is the place on them (0..1),
// and the car moves percentsPerSecond per cent of the lane per second in direction (+1 toward the
// end, -1 toward the start). It keeps ahead of the player and leaves the car to it once it is an AI car.
// Near the road's end, with no room ahead of the player, a car driving toward the end leaves the road.
public class Traffic : MonoBehaviour
{
	public car carSystem;

	public Transform[] waypointArray;

	public int direction = 1;

	// Road blocks in the lane's road.
	public int roadLength;

	public RoadGenerator rg;

	// The cars of this lane.
	public Traffic[] localTraffic;

	public float percentsPerSecond = 1f;

	public float currentPathPercent;

	// Placed on the lane; a car that is not yet placed starts ahead of the player.
	public bool spawned;

	// A car of the lane closer ahead than this many blocks makes this one wait.
	public float minBlocksGap = 1.5f;

	// A car this many blocks behind the player starts again ahead of it.
	public float maxBlocksBehind = 3f;

	public virtual void Awake()
	{
		if (carSystem == null)
		{
			carSystem = GetComponent<car>();
		}
		if (carSystem != null && carSystem.trafficScript == null)
		{
			carSystem.trafficScript = this;
		}
	}

	public virtual void Update()
	{
		if (carSystem == null || carSystem.aiCar || waypointArray == null || waypointArray.Length < 2)
		{
			return;
		}
		int blocks = Mathf.Max(1, roadLength);
		bool placed = false;
		if (!spawned)
		{
			// A place set beforehand is kept when it is further on.
			currentPathPercent = Mathf.Max(currentPathPercent, AheadOfPlayer());
			spawned = true;
			placed = true;
		}
		else
		{
			if (!WaitingBehind(blocks))
			{
				currentPathPercent += direction * percentsPerSecond / 100f * Time.deltaTime;
			}
			bool laneEnd = (direction > 0) ? (currentPathPercent >= 1f) : (currentPathPercent <= 0f);
			bool behind = rg != null && rg.playerCar != null && currentPathPercent < rg.GetTrafficPosition(true, blocks) - maxBlocksBehind / blocks;
			if (laneEnd || behind)
			{
				currentPathPercent = AheadOfPlayer();
				placed = true;
				// No room is left ahead of the player before the lane's end: a car driving toward
				// the end leaves the road for good, the player's own car (driven as traffic) aside.
				if (direction > 0 && currentPathPercent >= 1f && rg != null && carSystem != rg.playerCar)
				{
					gameObject.SetActive(false);
					return;
				}
			}
		}
		currentPathPercent = Mathf.Clamp01(currentPathPercent);
		Vector3 before = carSystem.transform.position;
		float point = currentPathPercent * (waypointArray.Length - 1);
		int i = Mathf.Min((int)point, waypointArray.Length - 2);
		Vector3 from = waypointArray[i].position;
		Vector3 to = waypointArray[i + 1].position;
		carSystem.transform.position = Vector3.Lerp(from, to, point - i);
		Vector3 heading = (to - from) * direction;
		if (heading.sqrMagnitude > 0f)
		{
			carSystem.transform.rotation = Quaternion.LookRotation(heading);
			carSystem.realDirection = heading.normalized;
			carSystem.desiredDirection = heading.normalized;
		}
		if (placed)
		{
			carSystem.currentSpeed = 0f;
		}
		else if (Time.deltaTime > 0f)
		{
			carSystem.currentSpeed = Vector3.Distance(before, carSystem.transform.position) / Time.deltaTime;
		}
		RoadBlock[] roadBlocks = (rg == null) ? null : ((waypointArray == rg.splineSystem2a || waypointArray == rg.splineSystem2b) ? rg.forkRoadBlocks : rg.mainRoadBlocks);
		if (roadBlocks != null && roadBlocks.Length > 0)
		{
			carSystem.currentRoadBlock = roadBlocks[Mathf.Clamp((int)(currentPathPercent * blocks), 0, roadBlocks.Length - 1)];
		}
	}

	private float AheadOfPlayer()
	{
		return (rg != null && rg.playerCar != null) ? Mathf.Clamp01(rg.GetTrafficPosition(false, Mathf.Max(1, roadLength))) : currentPathPercent;
	}

	// Whether a car of the lane that is still driving is just ahead.
	private bool WaitingBehind(int blocks)
	{
		if (localTraffic == null)
		{
			return false;
		}
		foreach (Traffic other in localTraffic)
		{
			if (other != null && other != this && other.spawned && other.gameObject.activeInHierarchy && other.carSystem != null && !other.carSystem.aiCar)
			{
				float gap = (other.currentPathPercent - currentPathPercent) * direction * blocks;
				if (gap > 0f && gap < minBlocksGap)
				{
					return true;
				}
			}
		}
		return false;
	}
}
