// The LEVEL scene's assets: the road blocks, stop blocks, decorations, car bodies and the traffic car as the
// scripts read them, and the materials the palette tints. Built once and kept (prefab assets outlive scene
// loads); built again after the host's Reset destroyed them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Example
{
	public sealed class LevelAssets
	{
		public const int GroundLayer = 8, RoadLayer = 9, SeaLayer = 10, CarsLayer = 11, NoReflectionsLayer = 12;
		// A block is two units long; the road is one unit wide, its collider a little wider (the walls).
		public const float BlockLength = 2f, ColliderHalfWidth = 0.6f, TurnRadius = 4f;

		static LevelAssets s_Cache;

		public Material[] main, secondary, alternate;
		public Material transparent, carLights, carStops, carWindows, foam;
		public GameObject straight, fork;
		public GameObject[] deg30, deg60, deg90;
		public readonly Dictionary<string, GameObject> stops = new Dictionary<string, GameObject>();
		public readonly LOCATIONSDECORATIONS[] locations = new LOCATIONSDECORATIONS[7];
		public Decoration[] night;
		public GameObject[] carBodies;
		public GameObject trafficCar;

		public static LevelAssets Get() => s_Cache != null && s_Cache.straight != null ? s_Cache : (s_Cache = new LevelAssets());

		LevelAssets()
		{
			main = Mats("road", "ground", "walls", "trees");
			secondary = Mats("sky", "glass", "sand", "sea");
			alternate = Mats("roofs", "shutters");
			transparent = Build.Material("transparent");
			carLights = Build.Material("car lights", Color.yellow);
			carStops = Build.Material("car stops", Color.red);
			carWindows = Build.Material("car windows", Color.gray);
			foam = Build.Material("foam");

			straight = Block("straight_road", 0);
			fork = Block("fork_road", 0);
			fork.GetComponent<RoadBlock>().isFork = true;
			var branch = Block("branch", 0, fork.transform, true);
			branch.transform.localPosition = new Vector3(0.5f, 0, 0);
			branch.transform.localRotation = Quaternion.Euler(0, 30, 0);
			var signs = Child("Signs", fork.transform).transform;
			fork.GetComponent<RoadBlock>().topSignText = Child("TopSign", signs, typeof(TextMesh)).GetComponent<TextMesh>();
			fork.GetComponent<RoadBlock>().bottomSignText = Child("BottomSign", signs, typeof(TextMesh)).GetComponent<TextMesh>();
			// Three variants of each turn: the level's number picks among the first ones.
			deg30 = Turns(30);
			deg60 = Turns(60);
			deg90 = Turns(90);
			foreach (string topic in new[] { "tobacco", "disco", "bank", "hospital", "hitch1", "hitch2", "hitch3", "hitch4", "hitch5", "hitch6" })
			{
				GameObject stop = Block("stop_" + topic, 0);
				RoadBlock block = stop.GetComponent<RoadBlock>();
				block.isStop = true;
				block.stopTopic = topic;
				if (topic.StartsWith("hitch"))
					Child("HitchHiker", stop.transform, typeof(HitchHiker), typeof(MeshFilter), typeof(MeshRenderer)).transform.localPosition = new Vector3(0.9f, 0, 1f);
				stops[topic] = stop;
			}
			Decorations();
			carBodies = Array.ConvertAll((CARS[])Enum.GetValues(typeof(CARS)), CarBody);
			trafficCar = Host.Prefab(new GameObject("TrafficCar"));
			LevelScene.Car(trafficCar, this, CARS.Fiat127, traffic: true);
		}

		Material[] Mats(params string[] names) => Array.ConvertAll(names, n => Build.Material(n));

		static GameObject Child(string name, Transform parent, params Type[] components)
		{
			var go = Build.Obj(name, parent, components);
			if (go.GetComponent<MeshRenderer>() != null)
				go.GetComponent<MeshFilter>().sharedMesh = Box(new Vector3(0.2f, 0.2f, 0.2f), new Vector3(0, 0.1f, 0));
			return go;
		}

		// A flat quad from x0 to x1 and z0 to z1, facing up (clockwise seen from above).
		public static Mesh Quad(float x0, float x1, float z0, float z1)
			=> new Mesh { vertices = new[] { new Vector3(x0, 0, z0), new Vector3(x0, 0, z1), new Vector3(x1, 0, z1), new Vector3(x1, 0, z0) }, triangles = new[] { 0, 1, 2, 0, 2, 3 } };

		// A box's eight corners (enough for the bounds the scripts read).
		public static Mesh Box(Vector3 size, Vector3 center)
		{
			var v = new Vector3[8];
			for (int i = 0; i < 8; i++)
				v[i] = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
			return new Mesh { vertices = v };
		}

		GameObject[] Turns(int angle) => new[] { Block("deg" + angle + "_road_a", angle), Block("deg" + angle + "_road_b", angle), Block("deg" + angle + "_road_c", angle) };

		// A road block turning right by angle degrees along an arc (straight when 0): the road renderer with its
		// colliders on the road layer two levels below the block, three middle points with their side points, the
		// "m0" joint at the end, and the roadside pieces the generator switches per location.
		GameObject Block(string name, float angle, Transform parent = null, bool branch = false)
		{
			GameObject root = parent == null ? Host.Prefab(new GameObject(name)) : Build.Obj(name, parent);
			RoadBlock block = root.AddComponent<RoadBlock>();
			block.isStraight = angle == 0;
			float arc = angle * Mathf.Deg2Rad;
			float length = angle == 0 ? BlockLength : TurnRadius * arc;
			Vector3 At(float f) => angle == 0 ? new Vector3(0, 0, BlockLength * f) : new Vector3(TurnRadius - TurnRadius * Mathf.Cos(arc * f), 0, TurnRadius * Mathf.Sin(arc * f));
			Quaternion Yaw(float f) => Quaternion.Euler(0, angle * f, 0);

			GameObject road = Build.Obj("Road", root.transform, typeof(MeshFilter), typeof(MeshRenderer));
			road.GetComponent<MeshFilter>().sharedMesh = Quad(-0.5f, 0.5f, 0, length);
			road.GetComponent<MeshRenderer>().sharedMaterial = main[0];
			block.roadMesh = road.GetComponent<MeshRenderer>();
			int segments = Mathf.Max(1, (int)angle / 15);
			for (int k = 0; k < segments; k++)
			{
				float f = (k + 0.5f) / segments;
				GameObject col = Build.Obj("RoadCollider" + k, road.transform);
				col.layer = RoadLayer;
				col.transform.localPosition = At(f);
				col.transform.localRotation = Yaw(f);
				var box = col.AddComponent<BoxCollider>();
				box.center = new Vector3(0, -0.05f, 0);
				box.size = new Vector3(2 * ColliderHalfWidth, 0.1f, length / segments + 0.2f);
			}
			var middle = new List<Transform>();
			var left = new List<Transform>();
			var right = new List<Transform>();
			// Listed from the block's exit back to its entry: the road generator prepends each block's points
			// in this order, so that its whole point list (terrain outline, traffic splines) runs backwards.
			for (int p = 2; p >= 0; p--)
			{
				float f = (p + 0.5f) / 3;
				Transform Point(string n, float x)
				{
					Transform t = Build.Obj(n + p, root.transform).transform;
					t.localRotation = Yaw(f);
					t.localPosition = At(f) + t.localRotation * new Vector3(x, 0, 0);
					return t;
				}
				middle.Add(Point("middle", 0));
				left.Add(Point("left", -0.5f));
				right.Add(Point("right", 0.5f));
			}
			block.middlePoints = middle.ToArray();
			block.leftPoints = left.ToArray();
			block.rightPoints = right.ToArray();
			Transform m0 = Build.Obj("m0", root.transform).transform;
			m0.localPosition = At(1);
			m0.localRotation = Yaw(1);
			if (branch)
				return root;

			Renderer Side(string n, float x, Material m)
			{
				GameObject s = Build.Obj(n, root.transform, typeof(MeshFilter), typeof(MeshRenderer));
				s.GetComponent<MeshFilter>().sharedMesh = Quad(x - 0.1f, x + 0.1f, 0, length);
				s.GetComponent<MeshRenderer>().sharedMaterial = m;
				return s.GetComponent<MeshRenderer>();
			}
			block.rightGuardRail = Side("RightGuardRail", 0.55f, main[2]);
			block.leftGuardRail = Side("LeftGuardRail", -0.55f, main[2]);
			block.rightRock = Side("RightRock", 0.8f, main[1]);
			block.leftRock = Side("LeftRock", -0.8f, main[1]);
			block.rightSand = Side("RightSand", 0.8f, secondary[2]);
			block.leftSand = Side("LeftSand", -0.8f, secondary[2]);
			block.bridge = Side("Bridge", 0, main[2]);
			block.rightFoam = Quad(0.9f, 1.1f, 0, length);
			block.leftFoam = Quad(-1.1f, -0.9f, 0, length);
			return root;
		}

		// Decorations for the six locations and the shared pool (slot 6): houses and billboards by the road,
		// trees, a series of cypresses, one landmark each (a point of interest the dialogue talks about), and boats
		// and rocks at sea.
		void Decorations()
		{
			string[] landmarks = { "aqueduct", "harbour", "castle", "steelworks", "tower", "pier" };
			for (int l = 0; l < 7; l++)
			{
				string at = l < 6 ? ((LOCATIONS)l).ToString() : "All";
				var ground = new List<Decoration>();
				var sea = new List<Decoration>();
				if (l < 6)
				{
					ground.Add(Deco("house_" + at, DECORATIONTYPES.is3D, new Vector3(0.8f, 0.6f, 0.8f), 0.2f, 0, 0, 0.3f));
					ground.Add(Deco("tree_" + at, DECORATIONTYPES.is3D, new Vector3(0.4f, 0.8f, 0.4f), 0.1f, 0, 3, 0, randomRotation: true));
					ground.Add(Deco("billboard_" + at, DECORATIONTYPES.isBillboard, new Vector3(0.5f, 0.5f, 0.1f), 0.5f, 1, 3, 0));
					Decoration landmark = Deco(landmarks[l], DECORATIONTYPES.is3D, new Vector3(1.5f, 1.5f, 1.5f), 0.97f, 1, 2, 0);
					landmark.unique = true;
					landmark.pointOfInterest = landmarks[l];
					ground.Add(landmark);
					sea.Add(Deco("boat_" + at, DECORATIONTYPES.is3D, new Vector3(0.5f, 0.4f, 1f), 0.3f, 1, 3, 0, TERRAINTYPES.isWater, true));
				}
				else
				{
					ground.Add(Deco("bush", DECORATIONTYPES.is2D, new Vector3(0.3f, 0.3f, 0.3f), 0, 0, 3, 0.2f));
					Decoration cypress = Deco("cypress", DECORATIONTYPES.is3D, new Vector3(0.2f, 1f, 0.2f), 0.7f, 0, 3, 0.2f);
					cypress.series = 3;
					cypress.serieVariant = new[] { Deco("cypress_tall", DECORATIONTYPES.is3D, new Vector3(0.2f, 1.3f, 0.2f), 0, 0, 3, 0.2f) };
					ground.Add(cypress);
					// The lighthouse every story scene's dialogue talks about, wherever the road goes.
					Decoration lighthouse = Deco("lighthouse", DECORATIONTYPES.is3D, new Vector3(0.6f, 2f, 0.6f), 0.97f, 1, 2, 0);
					lighthouse.unique = true;
					lighthouse.pointOfInterest = "lighthouse";
					ground.Add(lighthouse);
					sea.Add(Deco("rock", DECORATIONTYPES.is3D, new Vector3(0.6f, 0.6f, 0.6f), 0, 0, 3, 0, TERRAINTYPES.isWater, true));
				}
				locations[l] = new LOCATIONSDECORATIONS { locationName = (LOCATIONS)Math.Min(l, 5), groundDecorations = ground.ToArray(), seaDecorations = sea.ToArray() };
			}
			Decoration lamp = Deco("streetlamp", DECORATIONTYPES.is3D, new Vector3(0.1f, 1f, 0.1f), 0.3f, 0, 0, 0.1f);
			Child("Light", lamp.transform, typeof(Light)).GetComponent<Light>().enabled = false;
			night = new[] { lamp };
		}

		// A decoration: its first mesh carries the box collider the generator checks for overlaps; a billboard
		// turns its second mesh's parent to the camera; 2D and billboard ones take a texture from their list.
		Decoration Deco(string name, DECORATIONTYPES type, Vector3 size, float rarity, int rowMin, float rowMax, float fromRoad,
			TERRAINTYPES terrain = TERRAINTYPES.isGround, bool randomRotation = false)
		{
			GameObject root = Host.Prefab(new GameObject(name));
			Decoration d = root.AddComponent<Decoration>();
			d.decorationType = type;
			d.terrainType = terrain;
			d.rarity = rarity;
			d.rowSpawnMin = rowMin;
			d.rowSpawnMax = rowMax;
			d.distanceFromRoadCenter = fromRoad;
			d.randomRotation = randomRotation;
			d.randomSize = 0.2f;
			d.pointOfInterest = "";
			d.avoidGrid = type == DECORATIONTYPES.is3D && !randomRotation;
			d.decorationTextures = new[] { Build.Texture(name + "_1"), Build.Texture(name + "_2") };
			d.alternateColorMaterials = type == DECORATIONTYPES.is3D ? new[] { alternate[0], alternate[1] } : new Material[0];
			GameObject mesh = Build.Obj("Mesh", root.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider));
			mesh.layer = NoReflectionsLayer;
			// Boats and rocks reach below the water line, where the foam goes.
			Vector3 center = new Vector3(0, terrain == TERRAINTYPES.isWater ? 0 : size.y / 2, 0);
			mesh.GetComponent<MeshFilter>().sharedMesh = Box(size, center);
			mesh.GetComponent<MeshRenderer>().sharedMaterial = main[terrain == TERRAINTYPES.isWater ? 2 : 3];
			mesh.GetComponent<BoxCollider>().size = size;
			mesh.GetComponent<BoxCollider>().center = center;
			var meshes = new List<Renderer> { mesh.GetComponent<MeshRenderer>() };
			if (type == DECORATIONTYPES.isBillboard)
			{
				GameObject board = Build.Obj("Billboard", root.transform);
				GameObject face = Build.Obj("Face", board.transform, typeof(MeshFilter), typeof(MeshRenderer));
				face.GetComponent<MeshFilter>().sharedMesh = Quad(-size.x / 2, size.x / 2, 0, size.y);
				face.GetComponent<MeshRenderer>().sharedMaterial = main[2];
				meshes.Add(face.GetComponent<MeshRenderer>());
			}
			d.decorationMeshes = meshes.ToArray();
			return d;
		}

		// A car body: a root with the body (box collider on the cars layer and the renderer with paint, windows,
		// lights and a second paint slot) and two front wheels.
		GameObject CarBody(CARS name)
		{
			GameObject root = Host.Prefab(new GameObject("Body_" + name));
			Vector3 size = name == CARS.VolkswagenTransporter || name == CARS.Limousine ? new Vector3(0.32f, 0.3f, 0.7f) : new Vector3(0.3f, 0.25f, 0.6f);
			GameObject body = Build.Obj("Body", root.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider));
			body.layer = CarsLayer;
			body.GetComponent<MeshFilter>().sharedMesh = Box(size, new Vector3(0, size.y / 2, 0));
			body.GetComponent<MeshRenderer>().sharedMaterials = new[] { Build.Material("paint"), carWindows, carLights, Build.Material("paint 2") };
			body.GetComponent<BoxCollider>().size = size;
			body.GetComponent<BoxCollider>().center = new Vector3(0, size.y / 2, 0);
			Build.Obj("WheelFL", root.transform).transform.localPosition = new Vector3(-size.x / 2, 0.05f, size.z / 3);
			Build.Obj("WheelFR", root.transform).transform.localPosition = new Vector3(size.x / 2, 0.05f, size.z / 3);
			return root;
		}

		// One entry per car, each car its own copy (CarSetup writes the body renderer into its entry).
		public CARPROPERTIES[] CarsProperties()
		{
			var list = new CARPROPERTIES[carBodies.Length];
			for (int i = 0; i < list.Length; i++)
			{
				CARS name = (CARS)i;
				bool sporty = name == CARS.LotusEsprit || name == CARS.CitroenSM || name == CARS.LANCIA_BETA_MONTECARLO || name == CARS.Roadster;
				bool large = name == CARS.VolkswagenTransporter || name == CARS.Limousine || name == CARS.Police;
				bool small = name == CARS.Fiat127 || name == CARS.InnocentiMini || name == CARS.PiaggioApe || name == CARS.Citroen2cv;
				list[i] = new CARPROPERTIES
				{
					elementName = name.ToString(),
					carName = name,
					rarity = 0.5f,
					carBody = carBodies[i],
					topSpeed = sporty ? 5f : large ? 3.5f : 4f,
					minSpeed = 1.5f,
					accelTime = sporty ? 4f : 5f,
					decelTime = 2.5f,
					topTurnSpeed = 120f,
					grip = sporty ? 0.2f : 0.15f,
					correction = 0.06f,
					carCollider = carBodies[i].transform.Find("Body").GetComponent<BoxCollider>(),
					carColors = new[] { new Color(0.8f, 0.1f, 0.1f), new Color(0.1f, 0.3f, 0.8f), new Color(0.9f, 0.9f, 0.8f), new Color(0.2f, 0.6f, 0.3f) },
					alternateMaterialIndex = new[] { 0, 3 },
					frontWheels = new[] { carBodies[i].transform.Find("WheelFL"), carBodies[i].transform.Find("WheelFR") },
					carSoundType = sporty ? CarSoundType.Sporty : large ? CarSoundType.Large : small ? CarSoundType.Small : CarSoundType.Medium
				};
			}
			return list;
		}
	}
}
