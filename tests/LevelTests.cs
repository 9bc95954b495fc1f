using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The level through the game's own code: the road and world generated from a seed, the player's
	// driving, and the traffic on the lanes.
	public class LevelTests
	{
		static MissionManager StartLevel(LOCATIONS location = LOCATIONS.Rome_l0, int scene = 1, int challenge = 1)
			=> World.StartLevel(location, scene, challenge);

		static Vector3[] Road(RoadGenerator rg) => rg.mainRoadBlocks.Select(b => b.transform.position).ToArray();

		[Fact]
		public void WorldGeneration_SameSeedGivesSameWellFormedRoad()
		{
			RoadGenerator rg = StartLevel().rg;
			Vector3[] first = Road(rg);
			Assert.Equal(rg.primary_road_length, rg.mainRoadBlocks.Length);
			Assert.InRange(first[first.Length - 1].x, -250f, 250f);
			// Every block starts where the previous one's joint is.
			for (int i = 1; i < rg.mainRoadBlocks.Length; i++)
				Assert.True((rg.mainRoadBlocks[i - 1].transform.Find("m0").position - first[i]).magnitude < 1e-3f, "gap before block " + i);
			// One fork, and the branch (right fork at Rome) ends right of the main road.
			Assert.Single(rg.mainRoadBlocks, b => b.isFork);
			Assert.True(rg.forkRoadBlocks.All(b => b.isBranch));
			Assert.True(rg.forkRoadBlocks.Last().transform.position.x >= first.Last().x);
			// Challenge 1's hitchhiker stop, straight, with its hitchhiker.
			RoadBlock stop = Assert.Single(rg.mm.stopBlocks);
			Assert.True(stop.isStop && stop.isStraight && stop.stopTopic == "hitch1" && stop.GetComponentInChildren<HitchHiker>() != null);
			// Terrain triangulated from the road's outline, the lanes one node per road point but the first.
			foreach (string terrain in new[] { "SEA", "GROUND" })
				Assert.NotEmpty(GameObject.Find(terrain).GetComponent<MeshFilter>().sharedMesh.triangles);
			Assert.Equal(rg.roadMPoints.Length - 1, rg.splineSystem1a.Length);

			StartLevel();
			Assert.Equal(first, Road(Object.FindObjectOfType<RoadGenerator>()));
			StartLevel(LOCATIONS.Civitavecchia_l1, 2, 2);
			Assert.NotEqual(first, Road(Object.FindObjectOfType<RoadGenerator>()));
		}

		[Fact]
		public void Decorations_OnGroundAndSea_UniqueOnesOncePerList()
		{
			// Civitavecchia's coast starts with the road. Both roads are decorated at once, not a spot a frame.
			MissionManager mm = StartLevel(LOCATIONS.Civitavecchia_l1, 2, 2);
			DecorationsGenerator dg = mm.rg.decorationsGen;
			dg.animateDecoration = false;
			World.Run(3);
			Decoration[] placed = dg.placedDecorations;
			Assert.Contains(placed, d => d.terrainType == TERRAINTYPES.isWater);
			Assert.Contains(placed, d => d.terrainType == TERRAINTYPES.isGround);
			// A unique stands at most once in each list it is in: the start, end and secondary location's
			// ground and sea lists, each with the shared pool.
			var lists = new[] { dg.startLocation, dg.endLocation, dg.secondaryLocation }.SelectMany(l => new[] {
				dg.locations[(int)l].groundDecorations.Concat(dg.locations[6].groundDecorations),
				dg.locations[(int)l].seaDecorations.Concat(dg.locations[6].seaDecorations) });
			Assert.All(placed.Where(d => d.unique).GroupBy(d => d.name), g =>
				Assert.True(g.Count() <= lists.Count(list => list.Any(d => d.name + "(Clone)" == g.Key)), g.Key + " x" + g.Count()));
			// A point of interest is listed until the car passes it (then its "Passed" topic is set).
			Assert.All(placed.Where(d => d.pointOfInterest != ""), d => Assert.True(mm.pointsOfInterest.Contains(d) || mm.tm.GetTopicValue(d.pointOfInterest + "Passed", false)));
		}

		[Fact]
		public void Driving_AcceleratingSpeedsUpAndReleasingSlowsToMinimum()
		{
			car player = StartLevel().rg.playerCar;
			// It starts rolling by itself up to its minimum speed.
			World.Run(2.5f);
			Assert.InRange(player.currentSpeed, player.minSpeed, player.minSpeed + 0.1f);
			World.Run(2.5f, "key Space 2.4"); // the keyboard player holds Space
			Assert.True(player.currentSpeed > 2.5f && player.currentSpeed < player.topSpeed);
			World.Run(2.6f);
			Assert.InRange(player.currentSpeed, player.minSpeed - 0.05f, player.minSpeed + 0.1f);
			Assert.True(player.currentRoadBlock.blockIndex > 3, "the car drove on along the road");
		}

		[Fact]
		public void Driving_OffTheRoadCrashesCountsAndVibrates()
		{
			MissionManager mm = StartLevel();
			World.Run(3, "button Accelerate 3", "axis Horizontal 1 3");
			Assert.True(mm.collisionsCounter > 0);
			Assert.Equal("event:/Cars/crash", mm.rg.playerCar.crashSound.PlayingEvent);
		}

		[Fact]
		public void Traffic_SpawnsAheadMovesAlongItsLaneAndRespawnsAhead()
		{
			MissionManager mm = StartLevel();
			RoadGenerator rg = mm.rg;
			World.Run(1);
			float player = rg.GetTrafficPosition(true, rg.primary_road_length);
			Traffic car = rg.aiCars1a[0];
			Assert.All(rg.aiCars1a.Concat(rg.aiCars1b), t => Assert.True(t.spawned && t.currentPathPercent > player));
			float before = car.currentPathPercent;
			World.Run(1);
			Assert.True(car.currentPathPercent > before);
			// On its lane: at its percent's place between two lane nodes.
			float point = car.currentPathPercent * (car.waypointArray.Length - 1);
			int i = (int)point;
			Vector3 expected = Vector3.Lerp(car.waypointArray[i].position, car.waypointArray[i + 1].position, point - i);
			Assert.True((car.transform.position - expected).magnitude < 1e-3f);
			// An oncoming car that reaches the start of its lane starts again ahead of the player.
			Traffic oncoming = rg.aiCars1b[0];
			oncoming.currentPathPercent = 0.001f;
			World.Run(0.5f);
			Assert.True(oncoming.currentPathPercent > rg.GetTrafficPosition(true, rg.primary_road_length));
			// Near the road's end no traffic stands in the way for good: a player driven on from there reaches the end.
			World.PlaceOnBlock(mm, rg.primary_road_length - 20);
			World.Run(15, "button Accelerate 15");
			Assert.True(mm.endingDone, "stuck at block " + rg.playerCar.currentRBIndex);
		}

		[Fact]
		public void Traffic_ChallengeCarsDriveTheRoadByThemselves()
		{
			// The police chase: the police car starts behind the player and drives on without input.
			car police = StartLevel(LOCATIONS.Piombino_l3, 5, 7).policeChallenge.police;
			float startZ = police.transform.position.z;
			World.Run(3);
			Assert.True(police.gameObject.activeSelf && police.aiCar);
			Assert.True(police.currentSpeed > 1 && police.transform.position.z - startZ > 2);
		}

		[Fact]
		public void Driving_PullsOverAtAStopAndDrivesOnWhenItEnds()
		{
			MissionManager mm = StartLevel();
			RoadBlock stop = mm.stopBlocks[0];
			car player = mm.rg.playerCar;
			RoadBlock before = mm.rg.mainRoadBlocks[stop.blockIndex - 2];
			player.transform.position = before.transform.TransformPoint(new Vector3(0.25f, 0, 0.5f));
			player.transform.rotation = before.transform.rotation;
			player.realDirection = player.desiredDirection = before.transform.forward;
			World.Run(5);
			Assert.Same(stop, player.stoppedAtBlock);
			mm.tm.SetTopicTo(stop.stopTopic + "Go", true);
			World.Run(2);
			Assert.Null(player.stoppedAtBlock ? player.stoppedAtBlock : null);
			Assert.False(stop.isStop);
			Assert.False(stop.GetComponentInChildren<HitchHiker>(true).gameObject.activeSelf);
			Assert.True(player.currentSpeed >= player.minSpeed);
		}
	}
}
