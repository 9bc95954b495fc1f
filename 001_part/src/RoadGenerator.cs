/*
 * Generates a level at startup from one seeded random sequence. Awake sets the water, fork and
 * level parameters for the start location, then builds the main road as a chain of prefab blocks,
 * each placed at the previous block's "m0" child, and rebuilds it until its last block lies within
 * 250 units of x = 0. The collected middle points (roadMPoints, and forkRoadMPoints for a branch)
 * feed the ground and sea meshes, the decoration coroutines and the traffic lane splines. A forked
 * level grows a branch from the fork block's "branch" child, rebuilt until it ends on the fork's
 * side. A coroutine spawns traffic one car per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// Awake overwrites LevelSelect, waterStart and waterEnd for each of the five handled start
/// locations, so inspector values for these only survive when startLocation is none of them.
/// </summary>
[System.Serializable]
public class RoadGenerator : MonoBehaviour
{
    /// <summary>
    /// Number of blocks in the main road; Awake also sizes both background meshes to twice this
    /// value.
    /// </summary>
    public int primary_road_length = 200;

    /// <summary>
    /// Indexed by (int)LevelSelect: the chance that a block is forced straight, so a higher value
    /// gives a straighter road.
    /// </summary>
    public float[] roadStraightness = new float[] { .8f, .5f, .3f };
    /// <summary>
    /// Fraction of the main road after which the fork block is placed; the branch gets the rest.
    /// With 200 blocks and .8 the fork is the first block past 160 and the branch is (int)(200 -
    /// 160) = 40 blocks long.
    /// </summary>
    public float forkPosition = .8f;
    private bool coastalRoad = true;
    /// <summary>
    /// waterStart and waterEnd are fractions of the road measured from its start; CreateMesh leaves
    /// the mesh edge on the road between them and pushes it sideways elsewhere.
    /// </summary>
    [HideInInspector] public float waterEnd = 1;

    [HideInInspector] public LEVEL LevelSelect;
    private bool forkedRoad = true;
    private bool rightFork = true;
    /// <summary>
    /// Sign of the x side (+1 or -1) where the sea or left ground mesh is laid, and the direction
    /// the mesh edge is pushed off the road outside the water stretch.
    /// </summary>
    private int waterDirection = -1;
    private int groundDirection = 1;
    private int backgroundMeshesWidth = 200;
    private int backgroundMeshesHeight = 200;
    public float coastStart = .2f;
    public float coastEnd = .2f;
    [HideInInspector] public int secondary_road_length = 20;
    public int shoreThickness = 5;
    /// <summary>
    /// World-unit distance the mesh edge is pushed sideways from the road outside the water
    /// stretch.
    /// </summary>
    private float landProportion = 12f;
    public LOCATIONS startLocation;
    public CHALLENGESTOPS[] challengeStops;
    public GameObject straight_road = null;
    public GameObject fork_road = null;
    public GameObject[] deg30_road;
    public GameObject[] deg60_road;
    public GameObject[] deg90_road;
    public Transform[] roadMPoints = null;
    public RoadBlock[] mainRoadBlocks = null;
    public Transform[] forkRoadMPoints = null;
    public RoadBlock[] forkRoadBlocks = null;
    public Vector3[] meshVertices;
    public Vector2[] meshVertices2D;
    public Material seaMat;
    public Material groundMat;
    public Texture2D forkTexture;
    public Texture2D forkTextureR;
    public LayerMask roadLayerMask;
    public LayerMask groundLayerMask;
    public LayerMask seaLayerMask;
    [HideInInspector] public float waterStart;
    /// <summary>
    /// Set when the fork block is placed so a road gets at most one fork; CreateRoad never clears
    /// it, only a rejected main road does.
    /// </summary>
    private bool branchAdded = false;
    /// <summary>
    /// The fork block's "branch" child, set by CreateRoad; its "m0" child gives the branch road's
    /// start pose.
    /// </summary>
    private GameObject secondary_road_start;
    private float waterHeight = 0;
    /// <summary>
    /// Stop prefabs for the current challenge, spaced evenly along the main road by CreateRoad.
    /// </summary>
    private GameObject[] thisChallengeStops;
    public DecorationsGenerator decorationsGen;
    public FoamGenerator foamGen;

    public int seed = 0;
    public bool noDecorations = false;

    public int maxTrafficNumber;
    public Traffic aiCar;

    [HideInInspector] public Transform[] splineSystem1a;
    public Traffic[] aiCars1a;
    [HideInInspector] public Transform[] splineSystem1b;
    public Traffic[] aiCars1b;

    [HideInInspector] public Transform[] splineSystem2a;
    public Traffic[] aiCars2a;
    [HideInInspector] public Transform[] splineSystem2b;
    public Traffic[] aiCars2b;
    bool splinesCreated;
    public car playerCar;
    public MissionManager mm;

    public Material shoreMaterial;
    [HideInInspector] public bool tutorial;

    /// <summary>
    /// Twenty precomputed values below 1, cycled by GetTrafficPosition through currentRandomValue.
    /// </summary>
    float[] randomValues;
    int currentRandomValue;
    /// <summary>
    /// Static, so car name suffixes keep counting across every RoadGenerator in the process.
    /// </summary>
    public static int carNumber = 0;

    public virtual void Awake()
    {

        // A seed of 0 means pick a new one; Random.Range with int bounds excludes 999999999 and
        // starts at 1, so the picked seed is never 0 again.
        if (seed == 0)
        {
            seed = UnityEngine.Random.Range(1, 999999999);
        }
        else
        {
            Debug.Log("assigning seed");
        }

        // Every later UnityEngine.Random call (road shape, decoration tables, traffic values)
        // follows this seed, so reordering those calls changes the level a given seed produces.
        UnityEngine.Random.seed = seed;
        decorationsGen.seed = seed;


        // Editor-only sanity check; a null stop would otherwise surface later as a failed
        // Instantiate in CreateRoad.
        if (Application.isEditor)
        {
            for (int q = 0; q < challengeStops.Length; q++)
            {
                for (int i = 0; i < challengeStops[q].stops.Length; i++)
                {
                    if (challengeStops[q].stops[i] == null)
                    {
                        Debug.LogError("A CHALLENGE STOP IS MISSING");
                    }
                }
            }
        }

        //------------- Level initialisation
        if (startLocation == LOCATIONS.Rome_l0 && MissionManager.selectedScene == 7)
        {
            // Rome in scene 7 is the tutorial: no coast or fork, an empty water stretch (start and
            // end both 1), a shorter road, one car per lane and the tutorial flag, which
            // SetAllTraffic uses to drop right-lane traffic.
            coastalRoad = false;
            forkedRoad = false;
            rightFork = false;
            waterHeight = -.3f;
            waterDirection = -1;
            waterStart = 1f;
            waterEnd = 1f;
            groundDirection = 1;
            LevelSelect = LEVEL.Tutorial;
            decorationsGen.startLocation = LOCATIONS.Rome_l0;
            decorationsGen.endLocation = LOCATIONS.Rome_l0;
            decorationsGen.secondaryLocation = LOCATIONS.Rome_l0;
            decorationsGen.skipUnique = true;
            primary_road_length = 120;
            maxTrafficNumber = 1;
            tutorial = true;
        }
        else if (startLocation == LOCATIONS.Rome_l0)
        {
            // Regular Rome start: coastal and forked, with water from 30 percent of the road to
            // its end.
            coastalRoad = true;
            forkedRoad = true;
            rightFork = true;
            waterHeight = -.305f;
            waterDirection = -1;
            waterStart = .3f;
            waterEnd = 1f;
            groundDirection = 1;
            LevelSelect = LEVEL.One;
            decorationsGen.startLocation = LOCATIONS.Rome_l0;
            decorationsGen.endLocation = LOCATIONS.Civitavecchia_l1;
            decorationsGen.secondaryLocation = LOCATIONS.Bracciano_l2;
        }

        // These are separate ifs; each handled location sets every level parameter itself.
        if (startLocation == LOCATIONS.Civitavecchia_l1)
        {
            coastalRoad = true;
            forkedRoad = true;
            rightFork = true;
            waterHeight = -.3f;
            waterDirection = -1;
            waterStart = 0;
            waterEnd = .3f;
            groundDirection = 1;
            LevelSelect = LEVEL.Two;
            decorationsGen.startLocation = LOCATIONS.Civitavecchia_l1;
            decorationsGen.endLocation = LOCATIONS.Piombino_l3;
            decorationsGen.secondaryLocation = LOCATIONS.Siena_l4;
        }

        if (startLocation == LOCATIONS.Bracciano_l2)
        {
            coastalRoad = true;
            forkedRoad = true;
            rightFork = false;
            waterHeight = -.01f;
            // Bracciano mirrors the layout: water on +x, ground on -x and a left-hand fork.
            waterDirection = 1;
            waterStart = .1f;
            waterEnd = .7f;
            groundDirection = -1;
            LevelSelect = LEVEL.Two;
            decorationsGen.startLocation = LOCATIONS.Bracciano_l2;
            decorationsGen.endLocation = LOCATIONS.Siena_l4;
            decorationsGen.secondaryLocation = LOCATIONS.Piombino_l3;
        }

        if (startLocation == LOCATIONS.Piombino_l3)
        {
            coastalRoad = true;
            forkedRoad = false;
            rightFork = true;
            waterHeight = -1.5f;
            waterDirection = -1;
            waterStart = 0f;
            waterEnd = .81f;

            groundDirection = 1;
            LevelSelect = LEVEL.Three;
            decorationsGen.startLocation = LOCATIONS.Piombino_l3;
            decorationsGen.endLocation = LOCATIONS.Viareggio_l5;
            decorationsGen.secondaryLocation = LOCATIONS.Viareggio_l5;
        }

        if (startLocation == LOCATIONS.Siena_l4)
        {
            // Inland level: TerrainCreator lays ground meshes on both sides and no sea.
            coastalRoad = false;
            forkedRoad = false;
            rightFork = false;
            waterHeight = 0f;
            waterDirection = -1;
            waterStart = 1f;
            waterEnd = 1f;
            groundDirection = 1;
            LevelSelect = LEVEL.Three;
            decorationsGen.startLocation = LOCATIONS.Siena_l4;
            decorationsGen.endLocation = LOCATIONS.Viareggio_l5;
            decorationsGen.secondaryLocation = LOCATIONS.Viareggio_l5;
        }

        

        // challengeStops needs an entry for every challenge index; this is the same array object,
        // not a copy.
        thisChallengeStops = challengeStops[MissionManager.challenge].stops;

        if (MissionManager.challenge == (int)CHALLENGES.C9_HospitalStop && mm.ds.linecodeManager.m_gTopicManager.GetTopicValue("helpSiena") == true)
        {
            // Because the array is shared, this replaces the second stop prefab in the serialized
            // data itself; the slot is still placed and registered as a stop, just with the plain
            // straight block.
            thisChallengeStops[1] = straight_road;
        }

        foamGen.waterHeight = waterHeight;
        decorationsGen.GenerateDecArrays();

        //INITIALIZE MAIN ROAD
        while (!TryCreatingMainRoad())
        {
            // No retry limit: each rejected layout is destroyed and rebuilt from the next random
            // values until one is accepted.
            Debug.Log("RoadGenerator MAIN Fail! Reloading level");
        }

        //INITIALIZE DECORATIONS
        if (noDecorations == false)
        {
            // The meshes extend twice the road length from the road, sideways and along it.
            backgroundMeshesWidth = primary_road_length * 2;
            backgroundMeshesHeight = primary_road_length * 2;
            TerrainCreator();
            StartCoroutine(decorationsGen.AddDecorations(roadMPoints, true, roadMPoints.Length, waterStart, waterEnd, waterDirection));
        }

        //INITIALIZE BRANCH
        if (forkedRoad == true)
        {
            // Recomputed from forkPosition so the branch covers the part of the road after the
            // fork.
            secondary_road_length = (int)(primary_road_length - primary_road_length * forkPosition);

            RoadBlock branchBlock = secondary_road_start.GetComponent<RoadBlock>();
            // The branch starts at the pose of the "m0" child of the fork's "branch" object.
            Vector3 branchStartPosition = secondary_road_start.transform.Find("m0").gameObject.transform.position;
            Quaternion branchStartRotation = secondary_road_start.transform.Find("m0").gameObject.transform.rotation;
            while (!TryCreatingForkRoad(branchStartPosition, branchStartRotation)) Debug.Log("RoadGenerator BRANCH Fail! Reloading level");

        }

        //FINISH DECORATIONS
        if (noDecorations == false)
        {
            // Filled after both roads are built, so these tables take the next values from the
            // seeded sequence; values are rounded to four decimals and a result of exactly 1
            // becomes .999, keeping every entry below 1.
            decorationsGen.randomValues = new float[decorationsGen.randomNUMS];
            for (int i = 0; i < decorationsGen.randomNUMS; i++)
            {
                decorationsGen.randomValues[i] = Mathf.Round(UnityEngine.Random.value * 10000) / 10000f;
                if (decorationsGen.randomValues[i] == 1)
                {
                    decorationsGen.randomValues[i] = .999f;
                }
            }


            decorationsGen.randomPercentages = new float[decorationsGen.randomNUMS];
            for (int i = 0; i < decorationsGen.randomNUMS; i++)
            {
                decorationsGen.randomPercentages[i] = Mathf.Round(UnityEngine.Random.value * 10000) / 10000f;
                if (decorationsGen.randomPercentages[i] == 1)
                {
                    decorationsGen.randomPercentages[i] = .999f;
                }
            }


            if (forkedRoad == true)
            {
                // The branch decorations receive the main road's point count, not the branch's.
                StartCoroutine(decorationsGen.AddDecorations(forkRoadMPoints, false, roadMPoints.Length, waterStart, waterEnd, waterDirection));
            }
        }




        //TRAFFIC SYSTEM

        GameObject trafficParent = new GameObject("TRAFFIC");

        // The big race challenge gets no AI traffic.
        if (MissionManager.challenge != (int)CHALLENGES.C8_BigRace)
        {
            StartCoroutine(SetAllTraffic(trafficParent.transform));
        }

        // These range checks only log; generation has already used the values by this point.
        if (forkPosition > 1 || forkPosition < 0)
        {
            Debug.LogError("Fork position needs to be between 0 and 1");
        }

        if (coastStart > 1 || coastStart < 0)
        {
            Debug.LogError("coastStart needs to be between 0 and 1");
        }

        if (coastEnd > 1 || coastEnd < 0)
        {
            Debug.LogError("coastEnd needs to be between 0 and 1");
        }

        // Random.value can return exactly 1, so such values are clamped to .999 to keep each entry
        // below 1.
        randomValues = new float[20];
        for (int i =0; i< 20;i++)
        {
            randomValues[i] = UnityEngine.Random.value;
            if (randomValues[i] == 1)
            {
                randomValues[i] = .999f;
            }
        }
    }

    /// <summary>
    /// Builds the main road from the origin and rejects it when its last block ends more than 250
    /// units from x = 0. On rejection the whole NEW_ROAD parent is destroyed, branchAdded is
    /// cleared so the next attempt can place a fork again, and mm.stopBlocks is emptied because
    /// CreateRoad registered this attempt's stops through mm.addStop.
    /// </summary>
    public virtual bool TryCreatingMainRoad()
    {
        mainRoadBlocks = CreateRoad(Vector3.zero, Quaternion.identity, false, primary_road_length, mainRoadBlocks);

        if (mainRoadBlocks[mainRoadBlocks.Length - 1].transform.position.x < -250f || mainRoadBlocks[mainRoadBlocks.Length - 1].transform.position.x > 250f)
        {
            Destroy(mainRoadBlocks[0].transform.parent.gameObject);
            branchAdded = false;
            mm.stopBlocks = new List<RoadBlock>();
            return false;
        }

        return true;
    }

    /// <summary>
    /// Rejects the branch when its end is on the wrong side of the main road's end: a right fork
    /// needs end x at least the main end x, a left fork needs it smaller. Only the branch parent is
    /// destroyed; the main road stays.
    /// </summary>
    public virtual bool TryCreatingForkRoad(Vector3 branchStartPosition, Quaternion branchStartRotation)
    {
        forkRoadBlocks = CreateRoad(branchStartPosition, branchStartRotation, true, secondary_road_length, forkRoadBlocks);


        if (rightFork == forkRoadBlocks[forkRoadBlocks.Length - 1].transform.position.x < mainRoadBlocks[mainRoadBlocks.Length - 1].transform.position.x)
        {
            Destroy(forkRoadBlocks[0].transform.parent.gameObject);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Lanes are built from the main road's points, then one car is added per frame,
    /// maxTrafficNumber per lane (none on the right lane in the tutorial). Branch lanes are filled
    /// only after the player reaches a branch block, with a count scaled by the road lengths;
    /// splinesCreated is set last.
    /// </summary>
    public virtual IEnumerator SetAllTraffic(Transform trafficParent)
    {

        splineSystem1a = CreateSplines("RightLane_MainRoad", true, false);
        splineSystem1b = CreateSplines("LeftLane_MainRoad", false, false);

        int rightTraffic = maxTrafficNumber;
        int leftTraffic = maxTrafficNumber;

        if(tutorial)
        {
            rightTraffic = 0;
        }

        aiCars1a = new Traffic[rightTraffic];
        aiCars1b = new Traffic[leftTraffic];

        for (int i = 0; i < rightTraffic; i++)
        {
            yield return null;
            aiCars1a[i] = DoTraffic(splineSystem1a, 1, primary_road_length, aiCars1a, trafficParent);
        }
        for (int i = 0; i < leftTraffic; i++)
        {
            yield return null;
            aiCars1b[i] = DoTraffic(splineSystem1b, -1, primary_road_length, aiCars1b, trafficParent);
        }

        if (forkedRoad == true)
        {
            splineSystem2a = CreateSplines("RightLane_ForkRoad", true, true);
            splineSystem2b = CreateSplines("LeftLane_ForkRoad", false, true);
            aiCars2a = new Traffic[maxTrafficNumber];
            aiCars2b = new Traffic[maxTrafficNumber];

            // Two separate waits: isBranch can only be read once currentRoadBlock exists.
            while (!playerCar.currentRoadBlock)
            {
                yield return null;
            }
            while (!playerCar.currentRoadBlock.isBranch)
            {
                yield return null;
            }


            // Branch traffic is scaled by length: with 10 cars, a 40-block branch and a 200-block
            // road, i runs while i < 2, so each branch lane gets 2 cars and the rest of its array
            // stays null.
            for (int i = 0; i < 1f * maxTrafficNumber * secondary_road_length / primary_road_length; i++)
            {
                yield return null;
                aiCars2a[i] = DoTraffic(splineSystem2a, 1, secondary_road_length, aiCars2a, trafficParent);
                aiCars2b[i] = DoTraffic(splineSystem2b, -1, secondary_road_length, aiCars2b, trafficParent);
            }
        }
        splinesCreated = true;
    }

    /// <summary>
    /// Spawns one car below the road at z = -10 and hands it its lane waypoints, driving direction,
    /// road length, this generator and the array the caller is filling, whose entries for later
    /// cars are still null at this point.
    /// </summary>
    public virtual Traffic DoTraffic(Transform[] trafficArray, int direction, int road_length, Traffic[] localTraffic, Transform trafficParent)
    {
        Traffic traffic = Instantiate(aiCar.gameObject, new Vector3(0, 0, -10), Quaternion.identity).GetComponent<Traffic>();
        traffic.name += carNumber++;
        traffic.waypointArray = trafficArray;
        traffic.direction = direction;
        traffic.roadLength = road_length;
        traffic.rg = this;
        traffic.localTraffic = localTraffic;
        traffic.transform.parent = trafficParent;
        return traffic;
    }

    /// <summary>
    /// Returns the player's block index as a fraction of road_length, or 0 when the player is on no
    /// block. Unless precise, it adds an offset between 4 and 10 percent of the main road, rescaled
    /// to this road: with 200 main blocks, a 40-block road, block 10 and a random value .5, the
    /// base is .25, the range .2 to .5, the offset .35 and the result .6.
    /// </summary>
    public virtual float GetTrafficPosition(bool precise, int road_length)
    {

        float roadProportion = 0;
        float currentBlockValue = 0;
        if (playerCar.currentRoadBlock != null)
        {
            currentBlockValue = playerCar.currentRoadBlock.blockIndex;
        }
        roadProportion = currentBlockValue * 1f / road_length;
        if (precise == false)
        {
            float minPercent = .04f * primary_road_length / road_length;
            float maxPercent = .1f * primary_road_length / road_length;
            float thisRandom = minPercent + (randomValues[currentRandomValue]) * (maxPercent - minPercent);
            currentRandomValue = (currentRandomValue + 1) % 20;
            roadProportion += thisRandom;
        }

        return roadProportion;
    }

    /// <summary>
    /// Builds a flat polygon: a far corner beyond the road's end, one vertex per road middle point,
    /// then a far corner beyond its start, triangulated in the XZ plane. meshWidth's sign picks the
    /// side. Inside the water stretch a vertex sits on the road; outside it is pushed
    /// landProportion units toward waterDirection, eased in over 2 percent of the road. The end
    /// side is pushed only for ground meshes or at Bracciano.
    /// </summary>
    public virtual void CreateMesh(int meshHeigth, int meshWidth, float meshYPosition, string meshName, Material meshMat, int meshLayer, bool water)
    {
        Vector3 vertex;
        coastalRoad = false;

        List<Vector3> vertexPoints = new List<Vector3>(roadMPoints.Length);

        float shoreStart = .02f;

        vertexPoints.Add(roadMPoints[0].position + new Vector3(meshWidth, 0, meshHeigth));
        for (int i = 0; i < roadMPoints.Length; i++)
        {


            // roadMPoints runs from the road's end back to its start, so this is the fraction of
            // road from its start: 1 at index 0 and 1/Length at the last index.
            float currentVert = 1f * (roadMPoints.Length - i) / roadMPoints.Length;
            if (currentVert < waterStart)
            {
                float shoreMod = 1;
                if (waterStart - currentVert < shoreStart)
                {
                    // Cubic ease near the shore: with waterStart .3 and currentVert .29, (.01 /
                    // .02)^3 = .125, so the vertex moves 12 * .125 = 1.5 units.
                    shoreMod = Mathf.Pow((waterStart - currentVert) / shoreStart, 3);
                }
                vertex = roadMPoints[i].position + landProportion * waterDirection * shoreMod * Vector3.right;
            }
            else if (currentVert > waterEnd && (water == false || startLocation == LOCATIONS.Bracciano_l2))
            {
                float shoreMod = 1;
                if (currentVert - waterEnd < shoreStart)
                {
                    // A fifth power makes this shore edge rise more sharply near waterEnd than the
                    // cubic one near waterStart.
                    shoreMod = Mathf.Pow((currentVert - waterEnd) / shoreStart, 5);
                }
                vertex = roadMPoints[i].position + landProportion * waterDirection * shoreMod * Vector3.right;
            }
            else
            {
                vertex = roadMPoints[i].position;
            }

            vertexPoints.Add(vertex);
        }
        vertexPoints.Add(roadMPoints[roadMPoints.Length - 1].position + new Vector3(meshWidth, 0, -meshHeigth));

        meshVertices = vertexPoints.ToArray();
        meshVertices2D = new Vector2[meshVertices.Length];
        for (int i = 0; i < meshVertices.Length; i++)
        {
            meshVertices2D[i].x = meshVertices[i].x;
            meshVertices2D[i].y = meshVertices[i].z;
        }


        Mesh newMesh = new Mesh();
        GameObject newMeshGameObject = null;
        newMeshGameObject = new GameObject(meshName);

        newMeshGameObject.AddComponent<MeshFilter>().mesh = newMesh;
        Triangulator triangulator = newMeshGameObject.AddComponent<Triangulator>();
        // Triangulation works on the x and z coordinates of the same vertex order as meshVertices.
        triangulator.initTriangulator(meshVertices2D);
        int[] triangles = triangulator.Triangulate();

        newMesh.vertices = meshVertices;
        newMesh.triangles = triangles;

        newMesh.RecalculateNormals();
        newMesh.RecalculateBounds();

        Vector2[] uv = new Vector2[newMesh.vertices.Length];

        Bounds quadBounds = newMesh.bounds;
        float widthHeightRatio = quadBounds.size.x / quadBounds.size.z;


        for (int i = 0; i < uv.Length; i++)
        {
            //This does a simple planar mapping and keeps the scale uniform by dividing the U by the width
            Vector2 vert = new Vector2((newMesh.vertices[i].x + Mathf.Abs(meshWidth)) / quadBounds.size.x, newMesh.vertices[i].z / quadBounds.size.z);
            // Multiplying by width over height turns U into (x + |meshWidth|) / size.z, so U and V
            // share one world-to-texture scale.
            vert.x = vert.x * widthHeightRatio;
            uv[i] = vert;
        }

        newMesh.uv = uv;

        newMeshGameObject.AddComponent<MeshRenderer>();
        Renderer curRend = newMeshGameObject.GetComponent<Renderer>();
        curRend.material = meshMat;
        curRend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        newMeshGameObject.AddComponent<MeshCollider>();
        newMeshGameObject.layer = meshLayer;

        float meshYPos = meshYPosition;
        Vector3 meshPosition = newMeshGameObject.transform.position;
        meshPosition.y = meshYPos;
        // Vertices are world positions of road points, so the object stays at x = z = 0 and only
        // its height changes.
        newMeshGameObject.transform.position = meshPosition;

        if (water == true)
        {
            MirrorReflection reflector = newMeshGameObject.AddComponent<MirrorReflection>();
            //---- Optimisation
            int refixMask = (int)reflector.m_ReflectLayers;
            // Removes the noReflections layer from what the mirror renders.
            refixMask &= ~(1 << LayerMask.NameToLayer("noReflections"));
            reflector.m_ReflectLayers = refixMask;

            // Reflections are off at night and at quality levels 0 and 1.
            if (PaletteManager.isNightTime == true || GameClass.quality == 0 || GameClass.quality == 1)
            {
                reflector.enabled = false;
            }
        }
    }

    /// <summary>
    /// Builds road_length blocks under a new parent. Each block gets a turn of -90 to 90 in steps
    /// of 30, forced straight by roadStraightness, in the first two and the last mm.endingRoadBlocs
    /// blocks, near a stop, and near the fork on the main road. Turns are mirrored positive-angle
    /// prefabs. The fork and stops replace straight blocks; the points of every block are prepended
    /// so the result runs from end to start.
    /// </summary>
    public virtual RoadBlock[] CreateRoad(Vector3 startPosition, Quaternion startRotation, bool branch, int road_length, RoadBlock[] roadBlocks)
    {
        int challengeStopNumber = 0;
        int newRotation = 0;
        int totalRotation = 0;

        GameObject startpiece = null;
        GameObject roadPrefab = null;
        GameObject previousRoadPrefab = null;
        GameObject roadInstance = null;

        List<Transform> points = new List<Transform>();

        roadBlocks = new RoadBlock[road_length];

        string meshParent = "NEW_ROAD";
        if (branch == true)
        {
            meshParent = "NEW_ROAD_BRANCH";
        }
        startpiece = new GameObject(meshParent);
        startpiece.transform.rotation = startRotation;
        startpiece.transform.position = startPosition;
        startpiece.transform.localScale = Vector3.one;

        for (int i = 0; i < road_length; i++)
        {


            //Straight or side roads

            newRotation = UnityEngine.Random.Range(-3, 4) * 30;
            // The branch == false test binds only to the window around the fork, so branches skip
            // just that rule.
            if (UnityEngine.Random.value < roadStraightness[(int)LevelSelect] || i > road_length - 1 - mm.endingRoadBlocs || i < 2 || (i > (road_length * forkPosition) - 4 && i < (road_length * forkPosition) + 2) && branch == false)
            {
                newRotation = 0;
            }

            //Fork?
            bool isFork = false;
            if (i > road_length * forkPosition && forkedRoad == true && branchAdded == false)
            {
                newRotation = 0;
                isFork = true;
            }

            
            //chalenge Stop?
            float currentChallengeStop = road_length * 1f / (1 + thisChallengeStops.Length) * (challengeStopNumber + 1);

            if(i> currentChallengeStop-2 && i < currentChallengeStop + 2)
            {
                newRotation = 0;
            }
            bool isChallengeStop = false;
            // A stop is never placed on the fork block; it moves to the next block instead.
            if (i > currentChallengeStop && challengeStopNumber < thisChallengeStops.Length && branch == false && !isFork)
            {
                newRotation = 0;
                isChallengeStop = true;
            }


            totalRotation += newRotation;

            // Keeps the heading within 60 degrees of the start. An overshooting turn is undone and
            // replaced by a turn the other way, 30 on the main road or 60 on a branch: from 60 a
            // +30 turn becomes -30, leaving 30.
            if(totalRotation > 60 || totalRotation < -60)
            {
                totalRotation -= newRotation;
                if(branch)
                {
                    newRotation = (int)(-1f*Mathf.Sign(newRotation) * 60);
                }
                else
                {
                    newRotation = (int)(-1 * Mathf.Sign(newRotation) * 30);
                }
                
                totalRotation += newRotation;
            }

            bool scaleX = false;
            // Left turns reuse the right-turn prefab, mirrored by a negative x scale.
            if (newRotation < 0)
            {
                scaleX = true;
                newRotation = -1 * newRotation;
            }

            if (newRotation == 0)
            {
                roadPrefab = straight_road;

                if (isFork)
                {
                    roadPrefab = fork_road;
                    branchAdded = true;
                    if (rightFork == false)
                    {
                        scaleX = true;
                    }
                }
                if (isChallengeStop)
                {
                    roadPrefab = thisChallengeStops[challengeStopNumber];
                    challengeStopNumber++;
                }
            }
            if (newRotation == 30)
            {
                // Int Random.Range excludes its upper bound, so only the first (int)LevelSelect
                // curve variants are used.
                roadPrefab = deg30_road[UnityEngine.Random.Range(0, (int)LevelSelect)];
            }
            if (newRotation == 60)
            {
                roadPrefab = deg60_road[UnityEngine.Random.Range(0, (int)LevelSelect)];
            }
            if (newRotation == 90)
            {
                roadPrefab = deg90_road[UnityEngine.Random.Range(0, (int)LevelSelect)];
            }

            if (previousRoadPrefab == null)
            {
                // The first block is always straight and sits at the start pose; later ones attach
                // to the previous block's "m0".
                roadPrefab = straight_road;
                roadInstance = Instantiate(roadPrefab, startPosition, startRotation);
            }
            else
            {
                roadInstance = Instantiate(roadPrefab, previousRoadPrefab.transform.position, previousRoadPrefab.transform.rotation);
                previousRoadPrefab = null;
            }

            RoadBlock newRoad = roadInstance.GetComponent<RoadBlock>();
            if (isFork)
            {
                RoadBlock currBlock = newRoad;
                if (!rightFork)
                {
                    // A left fork is mirrored, so the sign texts are flipped back and re-anchored
                    // to stay readable.
                    float scaleXTop = -currBlock.topSignText.transform.localScale.x;
                    Vector3 topScale = currBlock.topSignText.transform.localScale;
                    topScale.x = scaleXTop;
                    currBlock.topSignText.transform.localScale = topScale;
                    currBlock.topSignText.anchor = TextAnchor.UpperRight;

                    float scaleXBottom = -currBlock.bottomSignText.transform.localScale.x;
                    Vector3 botScale = currBlock.bottomSignText.transform.localScale;
                    botScale.x = scaleXBottom;
                    currBlock.bottomSignText.transform.localScale = botScale;
                    currBlock.bottomSignText.anchor = TextAnchor.UpperLeft;
                }

                // Signs name the end and secondary locations from
                // DecorationsGenerator.LOCATIONS_string.
                currBlock.topSignText.text = DecorationsGenerator.LOCATIONS_string[(int)decorationsGen.endLocation];
                currBlock.bottomSignText.text = DecorationsGenerator.LOCATIONS_string[(int)decorationsGen.secondaryLocation];
            }

            if (isChallengeStop)
            {
                mm.addStop(newRoad);
            }

            roadInstance.transform.parent = startpiece.transform;

            previousRoadPrefab = roadInstance.transform.Find("m0").gameObject;
            if (scaleX)
            {
                Vector3 roadPrefabScale = roadInstance.transform.localScale;
                roadPrefabScale.x *= -1;

                roadInstance.transform.localScale = roadPrefabScale;
            }

            //Roadside elements per location
            if (startLocation == LOCATIONS.Rome_l0)
            {
                // Mirroring swaps world sides, so hiding the opposite sand object for mirrored
                // blocks keeps the sand on one world side of the road.
                newRoad.rightRock.gameObject.SetActive(false);
                newRoad.leftRock.gameObject.SetActive(false);
                if (scaleX)
                {
                    newRoad.leftSand.gameObject.SetActive(false);
                }
                else
                {
                    newRoad.rightSand.gameObject.SetActive(false);
                }
            }

            if (startLocation == LOCATIONS.Civitavecchia_l1)
            {
                newRoad.rightRock.gameObject.SetActive(false);
                newRoad.leftRock.gameObject.SetActive(false);
                if (scaleX)
                {
                    newRoad.leftSand.gameObject.SetActive(false);
                }
                else
                {
                    newRoad.rightSand.gameObject.SetActive(false);
                }
            }

            if (startLocation == LOCATIONS.Bracciano_l2)
            {
                // Lake level: no sand or bridge, and rocks kept on one world side whether or not
                // the block is mirrored.
                newRoad.bridge.gameObject.SetActive(false);
                newRoad.rightSand.gameObject.SetActive(false);
                newRoad.leftSand.gameObject.SetActive(false);
                if (scaleX)
                {
                    newRoad.rightRock.gameObject.SetActive(false);
                }
                else
                {
                    newRoad.leftRock.gameObject.SetActive(false);
                }
            }

            if (startLocation == LOCATIONS.Piombino_l3)
            {
                newRoad.rightSand.gameObject.SetActive(false);
                newRoad.leftSand.gameObject.SetActive(false);
                newRoad.bridge.gameObject.SetActive(false);
                if (scaleX)
                {
                    newRoad.leftRock.gameObject.SetActive(false);
                }
                else
                {
                    newRoad.rightRock.gameObject.SetActive(false);
                }
            }

            if (startLocation == LOCATIONS.Siena_l4)
            {
                newRoad.rightSand.gameObject.SetActive(false);
                newRoad.leftSand.gameObject.SetActive(false);
                newRoad.bridge.gameObject.SetActive(false);
                newRoad.rightRock.gameObject.SetActive(false);
                newRoad.leftRock.gameObject.SetActive(false);
            }

            // blockIndex is the position within its own road, so main and branch blocks share
            // index values.
            roadBlocks[i] = newRoad;
            newRoad.blockIndex = i;
            newRoad.isBranch = branch;

            Transform[] newLeftPoints = newRoad.leftPoints;
            Transform[] newMiddlePoints = newRoad.middlePoints;
            Transform[] newRightPoints = newRoad.rightPoints;
            for (int p = newMiddlePoints.Length - 1; p > -1; p--)
            {
                if (scaleX == true)
                {
                    // Mirrored blocks negate the local yaw of the lane edge points so their
                    // headings follow the flipped geometry.
                    float leftRotation = -newLeftPoints[p].localEulerAngles.y;

                    Vector3 newLocal = newLeftPoints[p].localEulerAngles;
                    newLocal.y = leftRotation;
                    newLeftPoints[p].localEulerAngles = newLocal;

                    float rightRotation = -newRightPoints[p].localEulerAngles.y;
                    Vector3 newLocalR = newRightPoints[p].localEulerAngles;
                    newLocalR.y = rightRotation;
                    newRightPoints[p].localEulerAngles = newLocalR;

                }


                // Prepending each block's points in order puts the newest block first, so the
                // final array runs from the road's end to its start.
                points.Insert(0, newMiddlePoints[p]);
            }

            if (branch == false)
            {
                // Refreshed after every block, so it holds every point collected so far in the
                // current road.
                roadMPoints = points.ToArray();
            }
            else
            {
                forkRoadMPoints = points.ToArray();
            }

            if (isFork)
            {
                secondary_road_start = roadInstance.transform.Find("branch").gameObject;
                // The branch object takes the fork block's index.
                secondary_road_start.GetComponent<RoadBlock>().blockIndex = i;
            }

            //Coast conditions
            if (waterHeight <= -.1f)
            {
                if (newRoad.rightRock.gameObject.activeSelf)
                {
                    foamGen.AddRockFoam(newRoad.gameObject, newRoad.rightFoam, waterHeight);
                }
                if (newRoad.leftRock.gameObject.activeSelf)
                {
                    foamGen.AddRockFoam(newRoad.gameObject, newRoad.leftFoam, waterHeight);
                }
            }


        }

        return roadBlocks;

    }

    /// <summary>
    /// Places one node per road point, offset .25 units along the point's local x (negated for the
    /// left lane), and returns them from the road's start to its end, skipping index 0, the point
    /// nearest the end. Nodes on mirrored blocks flip the offset so each lane stays on the same
    /// world side.
    /// </summary>
    public virtual Transform[] CreateSplines(string splineName, bool isRightLane, bool isFork)
    {
        GameObject trafficSplines = new GameObject(splineName);
        float modifier = .25f;
        if (!isRightLane)
        {
            modifier = -modifier;
        }

        List<Transform> splinePoints = new List<Transform>();
        Transform[] roadPoints = new Transform[roadMPoints.Length];
        roadPoints = roadMPoints.Clone() as Transform[];
        if (isFork)
        {
            roadPoints = new Transform[forkRoadMPoints.Length];
            roadPoints = forkRoadMPoints.Clone() as Transform[];
        }
        for (int i = roadPoints.Length - 1; i > 0; i--)
        {
            GameObject newSplinePoint = new GameObject(i + "_node");

            if (Mathf.Approximately(roadPoints[i].lossyScale.x, -1f))
            {
                newSplinePoint.transform.position = roadPoints[i].position + roadPoints[i].TransformDirection(-modifier, 0, 0);
            }
            else
            {
                newSplinePoint.transform.position = roadPoints[i].position + roadPoints[i].TransformDirection(modifier, 0, 0);

            }

            newSplinePoint.transform.parent = trafficSplines.transform;
            splinePoints.Add(newSplinePoint.transform);
        }

        return splinePoints.ToArray();
    }

    /// <summary>
    /// Coastal levels get a sea mesh at waterHeight on layer 10 and ground at -.02 on layer 8 on
    /// the other side; inland levels get ground on both sides.
    /// </summary>
    public virtual void TerrainCreator()
    {
        if (coastalRoad == true)
        {
            CreateMesh(backgroundMeshesHeight, waterDirection * backgroundMeshesWidth, waterHeight, "SEA", seaMat, 10, true);
            CreateMesh(backgroundMeshesHeight, groundDirection * backgroundMeshesWidth, -.02f, "GROUND", groundMat, 8, false);
        }
        else
        {
            CreateMesh(backgroundMeshesHeight, waterDirection * backgroundMeshesWidth, -.02f, "GROUND_LEFT", groundMat, 8, false);
            CreateMesh(backgroundMeshesHeight, groundDirection * backgroundMeshesWidth, -.02f, "GROUND_RIGHT", groundMat, 8, false);
        }
        
    }

}
