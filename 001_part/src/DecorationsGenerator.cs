/*
 * Places random decoration prefabs along both sides of a road, which arrives as an ordered array
 * of point transforms. Awake creates empty candidate lists, so GenerateDecArrays has to fill them
 * before any decoration is placed. The AddDecorations coroutine walks the road points and decides,
 * per row and side, whether to place one. For each placement it calls Decorate, which raycasts
 * down, takes the ground or sea lists, lets PickDecorationArray choose start or end location and
 * PickDecorationIndex choose a candidate, then spawns, checks overlap and records the result.
 * Draws use UnityEngine.Random while firstTime is set and otherwise read the randomValues and
 * randomPercentages tables through wrapping cursors. Series and held-unique fields carry state
 * from one Decorate call to the next on each side.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DecorationsGenerator : MonoBehaviour
{

    /// <summary>
    /// Static, so every instance's Awake overwrites the same array; its label at index 6 sits at
    /// the same index as the locations entry that AssignDecorationsArray appends to every list.
    /// </summary>
    public static string[] LOCATIONS_string;

    /*-----------------------------LOCATIONS-----------------------------------*/

    [HideInInspector]
    public LOCATIONS startLocation;
    /// <summary>
    /// These three selectors, startLocation above included, are cast to int to index locations, so
    /// each value used needs an entry there; endLocation serves the main road and secondaryLocation
    /// the side roads.
    /// </summary>
    [HideInInspector]
    public LOCATIONS endLocation;
    [HideInInspector]
    public LOCATIONS secondaryLocation;

    /// <summary>
    /// Needs at least seven entries, because entry 6 is appended to every list built in
    /// AssignDecorationsArray.
    /// </summary>
    public LOCATIONSDECORATIONS[] locations;
    /// <summary>
    /// Added to all three ground lists, never to sea lists, when PaletteManager reports night.
    /// </summary>
    public Decoration[] nightDecorations;

    /// <summary>
    /// Sampled at j / road length; a row is decorated only when a draw exceeds the curve value, so
    /// higher values mean fewer decorations, and a value of 1 stops Unity draws, which lie in 0 to
    /// 1.
    /// </summary>
    public AnimationCurve decorationDensity;

    /// <summary>
    /// Rows per side of each road point; it also sets how many recent decorations Decorate checks
    /// for overlap, 10 per row.
    /// </summary>
    public int decorationRows;
    /// <summary>
    /// Row i sits (1 + 2i) roadWidth from the point, scaled by the point's lossyScale.x; with
    /// roadWidth 2 and scale 1, rows 0, 1 and 2 land at 2, 6 and 10.
    /// </summary>
    public float roadWidth;

    /// <summary>
    /// Array copy of placedDecorationsArray taken when each AddDecorations run ends, so it also
    /// holds decorations from earlier runs.
    /// </summary>
    public Decoration[] placedDecorations;

    /// <summary>
    /// Mask for the downward ray in Decorate; hits on layers other than ground or sea place
    /// nothing.
    /// </summary>
    public LayerMask activeLayers;

    /// <summary>
    /// When set, AddDecorations yields a frame after each decorated row more than 10 points from
    /// the array end, and clears firstTime at that point.
    /// </summary>
    public bool animateDecoration;

    /// <summary>
    /// When set, uniques drawn from the lists are dropped without spawning and stay in their list.
    /// </summary>
    public bool skipUnique;

    /// <summary>
    /// Start lists come from startLocation, end1 lists from endLocation for the main road, end2
    /// lists from secondaryLocation for side roads; each is its own copy, and Decorate removes
    /// uniques from it as they are placed or held.
    /// </summary>
    List<Decoration> startSeaDecArr;
    List<Decoration> end1SeaDecArr;
    List<Decoration> end2SeaDecArr;

    List<Decoration> startGroDecArr;
    List<Decoration> end1GroDecArr;
    List<Decoration> end2GroDecArr;

    /// <summary>
    /// Every decoration this component spawned, in spawn order; it is never cleared, and the
    /// overlap check reads only its tail.
    /// </summary>
    List<Decoration> placedDecorationsArray;

    /// <summary>
    /// Created anew by each AddDecorations call; Decorate attaches every spawned decoration to the
    /// current one.
    /// </summary>
    GameObject dParent;

    //Series
    public int ongoingRSeries;
    /// <summary>
    /// Right-side series: ongoingRSeries counts the variants still to come, drawn from
    /// rSeriesDecorations, and only calls in ongoingRSeriesRow continue it; the left-side fields
    /// mirror this.
    /// </summary>
    public Decoration[] rSeriesDecorations;
    public int ongoingRSeriesRow;

    public int ongoingLSeries;
    public Decoration[] lSeriesDecorations;
    public int ongoingLSeriesRow;


    //Unique
    public Decoration uniqueHeldR;
    /// <summary>
    /// A right-side unique that overlapped something waits in uniqueHeldR with its row; until it is
    /// placed, other right rows place nothing and left row 0 stays empty, and the left-side fields
    /// mirror this.
    /// </summary>
    public int rowUniqueHeldR;

    public Decoration uniqueHeldL;
    public int rowUniqueHeldL;

    /*-----------------------------RANDOMNESS-----------------------*/

    [HideInInspector]
    public int seed;

    /// <summary>
    /// Set when a main-road run ends; side-road runs wait for it. Nothing here resets it.
    /// </summary>
    public bool decorationDone;

    public MissionManager mm;

    public FoamGenerator foamGen;

    //random arrays
    public float[] randomValues;
    /// <summary>
    /// randomValues feeds every table draw through currentRandomValue; randomPercentages feeds only
    /// rarity rolls through currentRandomPercentage.
    /// </summary>
    public float[] randomPercentages;

    public int currentRandomValue;
    public int currentRandomPercentage;
    /// <summary>
    /// Wrap length for both cursors, applied with a modulo before each read, so it must be positive
    /// and no larger than either table.
    /// </summary>
    public int randomNUMS;

    /// <summary>
    /// While true, draws come from UnityEngine.Random, though several places still advance the
    /// table cursor; AddDecorations clears it on its first animation yield.
    /// </summary>
    public bool firstTime;

    /// <summary>
    /// The empty lists are replaced by GenerateDecArrays; firstTime makes the first run use Unity
    /// draws.
    /// </summary>
    public virtual void Awake()
    {
        startSeaDecArr = new List<Decoration>();
        end1SeaDecArr = new List<Decoration>();
        end2SeaDecArr = new List<Decoration>();

        startGroDecArr = new List<Decoration>();
        end1GroDecArr = new List<Decoration>();
        end2GroDecArr = new List<Decoration>();

        placedDecorationsArray = new List<Decoration>();

        firstTime = true;

        LOCATIONS_string = new string[] { "Rome", "Civitavecchia", "Bracciano", "Piombino", "Siena", "Viareggio", "All" };
    }

    /// <summary>
    /// Rebuilding from the serialized arrays restores any uniques that Decorate removed from
    /// earlier lists.
    /// </summary>
    public virtual void GenerateDecArrays()
    {
        startSeaDecArr = AssignDecorationsArray(locations[(int)startLocation].seaDecorations, false);
        end1SeaDecArr = AssignDecorationsArray(locations[(int)endLocation].seaDecorations, false);
        end2SeaDecArr = AssignDecorationsArray(locations[(int)secondaryLocation].seaDecorations, false);

        startGroDecArr = AssignDecorationsArray(locations[(int)startLocation].groundDecorations, true);
        end1GroDecArr = AssignDecorationsArray(locations[(int)endLocation].groundDecorations, true);
        end2GroDecArr = AssignDecorationsArray(locations[(int)secondaryLocation].groundDecorations, true);

        // Night decorations join the ground lists only, so they are candidates at every point of
        // land.
        if (PaletteManager.isNightTime)
        {
            startGroDecArr.AddRange(nightDecorations);
            end1GroDecArr.AddRange(nightDecorations);
            end2GroDecArr.AddRange(nightDecorations);
        }
    }

    /// <summary>
    /// The new list is a copy, so removals in Decorate leave the serialized arrays and the other
    /// five lists untouched, even when two selected locations are the same.
    /// </summary>
    public virtual List<Decoration> AssignDecorationsArray(Decoration[] DecArray, bool ground)
    {
        List<Decoration> myList = new List<Decoration>(DecArray);

        if (ground)
        {
            myList.AddRange(locations[6].groundDecorations);
        }
        else
        {
            myList.AddRange(locations[6].seaDecorations);
        }

        return myList;
    }

    /// <summary>
    /// Points are walked from the last index down to 1, so index 0 is never decorated;
    /// mainRoadLength is passed on as the denominator for distance fractions, side roads included.
    /// </summary>
    public virtual IEnumerator AddDecorations(Transform[] roadMPoints, bool mainRoad, int mainRoadLength, float waterStart, float waterEnd, int waterDirection)
    {
        // A side road waits frame by frame for a main-road run, so main-road decorations are
        // already in placedDecorationsArray when side roads check overlap.
        while (mainRoad == false && decorationDone == false)
        {
            yield return null;
        }

        dParent = new GameObject("DECORATIONS");

        for (int j = roadMPoints.Length - 1; j > 0; j--)
        {
            // Side roads skip their last three points, Length-1 to Length-3.
            if ((j > roadMPoints.Length - 4) && mainRoad == false)
            {
                continue; // Go to next iteration, skip end of road.
            }

            for (int i = 0; i < decorationRows; i++)
            {
                // These flags block a side: right blocks the positive-x placement that Decorate
                // treats as right, left blocks the negative-x one.
                bool left = false;
                bool right = false;
                // With a block size of 2 the loop below checks neighbours j-3 to j+1.
                int decorationBlocksize = 2;
                // In the BigRace challenge the last four points get no left decorations and no
                // right decoration in row 0.
                if (MissionManager.challenge == (int)CHALLENGES.C8_BigRace && j > roadMPoints.Length - 5) //Viareggio
                {
                    left = true;
                    if (i == 0)
                    {
                        right = true;
                    }
                }
                //Skip to next iteration until the decoration space is free.
                for (int k = -decorationBlocksize - 1; k < decorationBlocksize ; k++)
                {
                    int k2 = j + k;

                    if (k2 > -1 && k2 < roadMPoints.Length)
                    {
                        RoadBlock tempRoadblockScript = roadMPoints[j + k].transform.parent.GetComponent<RoadBlock>();
                        // A stop or fork block nearby blocks one side by the sign of its local x
                        // scale: positive blocks left, otherwise right.
                        if (tempRoadblockScript.isStop || tempRoadblockScript.isFork)
                        {
                            if (tempRoadblockScript.transform.localScale.x > 0)
                            {
                                left = true;
                            }
                            else
                            {
                                right = true;
                            }
                        }
                    }
                    // Points around the water start and end stay free on the side given by
                    // waterDirection, right for -1; with 100 points and waterStart 0.3 the target
                    // is 70 + 3 = 73, hit for j from 72 to 76, while the end target is offset by
                    // -6.
                    if (k2 == (Mathf.FloorToInt(roadMPoints.Length * (1 - waterStart)) + 3) || k2 == (Mathf.FloorToInt(roadMPoints.Length * (1 - waterEnd)) - 6))
                    {
                        if (waterDirection == (-1))
                        {
                            right = true;
                        }
                        else
                        {
                            left = true;
                        }
                    }
                }

                // Advances even while firstTime is set, so table positions also depend on how many
                // rows were visited.
                currentRandomValue = (currentRandomValue + 1) % (randomNUMS);

                bool print = false;
                if(firstTime) //Build on start
                {
                    print = Random.value > decorationDensity.Evaluate((float)j / roadMPoints.Length);
                }
                else
                {
                    print = randomValues[currentRandomValue] > decorationDensity.Evaluate((float)j / roadMPoints.Length);
                }

                if (print)
                {

                    if (!right)
                    {
                        // TransformDirection applies only rotation, so lossyScale.x is multiplied
                        // in by hand; a negative scale swaps the sides.
                        Vector3 randomPoint1 = roadMPoints[j].position + roadMPoints[j].TransformDirection(new Vector3((roadMPoints[j].lossyScale.x) * ((1 + 2 * i) * (roadWidth)), 0, 0));
                        Decorate(randomPoint1, roadMPoints[j], 0, j, mainRoadLength, mainRoad, true, i, roadMPoints);
                    }

                    if (!left)
                    {
                        Vector3 randomPoint2 = roadMPoints[j].position + roadMPoints[j].TransformDirection(new Vector3((roadMPoints[j].lossyScale.x) * ((-1 - 2 * i) * (roadWidth)), 0, 0));
                        // Left placements pass reverse 180 so non-random decorations are turned to
                        // face the other way.
                        Decorate(randomPoint2, roadMPoints[j], 180, j, mainRoadLength, mainRoad, false, i, roadMPoints);
                    }

                    // START ROAD
                    if (j < roadMPoints.Length - 10 && animateDecoration) //dont wait for end of roadblock, generate randomly.
                    {
                        //Delay for animation.
                        firstTime = false;
                        // Rows within 10 points of the array end, handled first, are all built
                        // before the first yield; from here on every draw comes from the tables.
                        yield return null;
                    }
                }
            }
        }

        if (mainRoad)
        {
            // Releases waiting side-road runs.
            decorationDone = true;
        }
        placedDecorations = placedDecorationsArray.ToArray();
    }

    /// <summary>
    /// Places at most one decoration for one side, row and point; index is the road point index and
    /// right selects which series and held-unique fields apply.
    /// </summary>
    public virtual void Decorate(Vector3 randomPoint, Transform point, int reverse, int index, int roadLength, bool mainRoad, bool right, int row, Transform[] roadMPoints)
    {
        //Try to find the terrain type below the raycast.
        RaycastHit hit = new RaycastHit();
        Quaternion rotation = new Quaternion();
        Vector3 position = new Vector3();
        Decoration pickedType = null;
        List<Decoration> pickedTypeArr = null;
        int randomDecIndex = 0;
        bool pickFromPickedTypeArr = true;

        // Starts 10 units above the target and runs 15 along this component's own down axis.
        Ray ray = new Ray(randomPoint + new Vector3(0, 10, 0), -transform.up);
        if (right)
        {
            Debug.DrawLine(randomPoint + new Vector3(0, 1, 0), randomPoint, Color.red);
        }
        else
        {
            Debug.DrawLine(randomPoint + new Vector3(0, 1, 0), randomPoint, Color.green);
        }
        // Everything below happens only on a hit; a miss places nothing and leaves series and held
        // state as they were.
        if (Physics.Raycast(ray, out hit, 15, activeLayers.value))
        {
            if (hit.collider != null)
            {
                randomPoint = hit.point;

                List<Decoration> startDecorationsArray = null;
                List<Decoration> endDecorationsArray = null;

                // The hit layer name picks the terrain lists; main roads take their end lists from
                // endLocation, side roads from secondaryLocation.
                if (LayerMask.LayerToName(hit.collider.gameObject.layer) == "ground")
                {
                    startDecorationsArray = startGroDecArr;
                    if (mainRoad)
                    {
                        endDecorationsArray = end1GroDecArr;
                    }
                    else
                    {
                        endDecorationsArray = end2GroDecArr;
                    }
                }
                else if (LayerMask.LayerToName(hit.collider.gameObject.layer) == "sea")
                {
                    startDecorationsArray = startSeaDecArr;

                    if (mainRoad)
                    {
                        endDecorationsArray = end1SeaDecArr;
                    }
                    else
                    {
                        endDecorationsArray = end2SeaDecArr;
                    }
                }
                else
                {
                    return;
                }

                // True means the start list; below, the same variable then means the pick came
                // from a list, and it turns false only when a held unique is used.
                pickFromPickedTypeArr = PickDecorationArray(startDecorationsArray, endDecorationsArray, index, roadLength);

                if (pickFromPickedTypeArr)
                {
                    randomDecIndex = PickDecorationIndex(startDecorationsArray, index, roadLength, right, pickFromPickedTypeArr, row);
                    pickedTypeArr = startDecorationsArray;
                }
                else
                {
                    randomDecIndex = PickDecorationIndex(endDecorationsArray, index, roadLength, right, pickFromPickedTypeArr, row);
                    pickedTypeArr = endDecorationsArray;
                }
                pickedType = pickedTypeArr[randomDecIndex];
                pickFromPickedTypeArr = true;

                // Returns before any series or held state changes, so the unique stays in its
                // list.
                if(skipUnique && pickedType.unique)
                {
                    return;
                }

                if (right)
                {

                    //Start new series
                    if (ongoingRSeries == 0 && pickedType.series > 0)
                    {
                        // The picked decoration starts the series and is placed itself; with
                        // series 3 the next three right calls in this row each swap their pick for
                        // a variant, though overlap or a held unique can still stop one.
                        ongoingRSeries = pickedType.series;
                        rSeriesDecorations = pickedType.serieVariant;
                        ongoingRSeriesRow = row;
                    }
                    else if (ongoingRSeries > 0 && row == ongoingRSeriesRow)//continue series
                    {
                        // Only pickedType changes here; pickedTypeArr and randomDecIndex keep the
                        // list draw.
                        currentRandomValue = (currentRandomValue + 1) % (randomNUMS);

                        if (firstTime)
                        {
                            pickedType = rSeriesDecorations[Random.Range(0, rSeriesDecorations.Length)];
                        }
                        else
                        {
                            pickedType = rSeriesDecorations[Mathf.FloorToInt(randomValues[currentRandomValue] * rSeriesDecorations.Length)];
                        }

                        if (pickedType.unique)
                        {
                            Debug.LogError("Unique decorations cannot be part of a series!");
                        }

                        ongoingRSeries -= 1;
                    }

                    // A held unique replaces the pick in its own row; calls in any other right row
                    // return, so nothing else is placed there until it fits.
                    if (uniqueHeldR != null)
                    {
                        if (row == rowUniqueHeldR)
                        {
                            pickedType = uniqueHeldR;
                            pickFromPickedTypeArr = false;
                            uniqueHeldR = null;
                        }
                        else
                        {
                            return;
                        }
                    }

                    // While the left side holds a unique, right-side row 0 stays empty too.
                    if (uniqueHeldL != null && row == 0)
                    {
                        return;
                    }
                }
                else
                {

                    //start new series
                    if (ongoingLSeries == 0 && pickedType.series > 0)
                    {
                        // Mirrors the right-side series and held-unique handling above.
                        ongoingLSeries = pickedType.series;
                        lSeriesDecorations = pickedType.serieVariant;
                        ongoingLSeriesRow = row;
                    }
                    else if (ongoingLSeries > 0 && row == ongoingLSeriesRow)//continue series
                    {
                        currentRandomValue = (currentRandomValue + 1) % (randomNUMS);

                        if (firstTime)
                        {
                            pickedType = lSeriesDecorations[Random.Range(0, lSeriesDecorations.Length)];
                        }
                        else
                        {
                            pickedType = lSeriesDecorations[Mathf.FloorToInt(randomValues[currentRandomValue] * lSeriesDecorations.Length)];
                        }

                        if (pickedType.unique)
                        {
                            Debug.LogError("Unique decorations cannot be part of a series!");
                        }

                        ongoingLSeries -= 1;
                    }

                    if (uniqueHeldL != null)
                    {
                        if (row == rowUniqueHeldL)
                        {
                            pickedType = uniqueHeldL;
                            pickFromPickedTypeArr = false;
                            uniqueHeldL = null;
                        }
                        else
                        {
                            return;
                        }
                    }

                    if (uniqueHeldR != null && row == 0)
                    {
                        return;
                    }
                }
            }

            //randomRotation.
            if (pickedType.randomRotation)
            {
                // Random yaw is a whole degree from 0 to 359 with Unity draws or table value × 360
                // otherwise; without it the prefab rotation is kept and turned by reverse. The
                // road point's rotation is applied on top at spawn.
                if (firstTime)
                {
                    rotation = Quaternion.Euler(0, (Random.Range(0, 360)), 0);
                }
                else
                {
                    //random from list.
                    currentRandomValue = (currentRandomValue + 1) % (randomNUMS);
                    rotation = Quaternion.Euler(0, (randomValues[currentRandomValue] * 360), 0);
                }

            }
            else
            {
                rotation = pickedType.transform.rotation * Quaternion.Euler(0, reverse, 0);
            }

            //For rows -1 and 0 consider offsetting roadwidth for blank building area.
            if (row == 0)
            {
                // Row 0 moves further out along the point's right axis by the decoration's
                // distanceFromRoadCenter, away from the road on each side; other rows keep the
                // ground hit point.
                if (reverse == 0)
                {
                    position = (randomPoint) + (point.right * pickedType.distanceFromRoadCenter);
                }
                else
                {
                    position = (randomPoint) - (point.right * pickedType.distanceFromRoadCenter);
                }
            }
            else
            {
                if (reverse == 0)
                {
                    position = randomPoint;
                }
                else
                {
                    position = randomPoint;
                }
            }

            //Spawn
            GameObject newDec = Instantiate(pickedType.gameObject, position, point.rotation * rotation);

            // Links the decoration to the RoadBlock that parents the road point at index.
            Decoration decorationClass = newDec.GetComponent<Decoration>();
            decorationClass.assignedToRoadblock = roadMPoints[index].transform.parent.gameObject.GetComponent<RoadBlock>();

            //Check if there is anything already spawned:
            //We only look into the most recent elements of the placedDecorationsArray array.
            int decorationsSpawnChecks = Mathf.Min(10 * decorationRows, placedDecorationsArray.Count);
            // Overlap uses the BoxCollider on the first decoration mesh and runs before the size
            // change and grid offset below; with 3 rows up to the 30 most recent decorations are
            // compared.
            BoxCollider decorationBoxCollider = newDec.GetComponent<Decoration>().decorationMeshes[0].gameObject.GetComponent(typeof(Collider)) as BoxCollider;

            //Count down from the last.
            for (int i = 0; i < decorationsSpawnChecks; i++)
            {
                int index2 = placedDecorationsArray.Count - 1 - i; //To start with the most recent one, we want the Count minus 1 as well.
                GameObject tmpD = placedDecorationsArray[index2].gameObject;

                BoxCollider placedDecorationColldier = tmpD.GetComponent<Decoration>().decorationMeshes[0].gameObject.GetComponent(typeof(Collider)) as BoxCollider;

                // A missing BoxCollider on either side only logs, so that pair never blocks
                // placement.
                if (decorationBoxCollider != null && placedDecorationColldier != null)
                {
                    if (decorationBoxCollider.bounds.Intersects(placedDecorationColldier.bounds))
                    {
                        // An overlapping plain decoration is dropped; an overlapping unique is
                        // held and tried again on a later call in the same row and side.
                        if (!pickedType.unique)
                        {
                            Destroy(newDec);
                            return;
                        }
                        else
                        {
                            if (right)
                            {
                                uniqueHeldR = pickedType;
                                rowUniqueHeldR = row;
                            }
                            else
                            {
                                uniqueHeldL = pickedType;
                                rowUniqueHeldL = row;
                            }
                            // pickFromPickedTypeArr is true when the unique was just drawn from
                            // pickedTypeArr (the start or the end list), and false for a held
                            // unique, which was removed when it was first held.
                            if(pickFromPickedTypeArr)
                            pickedTypeArr.RemoveAt(randomDecIndex);
                            Destroy(newDec);
                            return;
                        }
                    }
                }
                else
                {
                    Debug.Log(newDec.name + " or " + tmpD.name + " decorations are missing a collider");
                }
            }

            if(pickedType.unique && pickFromPickedTypeArr) //remove unique decoration so it wont spawn again.
            {
                pickedTypeArr.RemoveAt(randomDecIndex);
            }

            currentRandomValue = (currentRandomValue + 1) % (randomNUMS);

            // Scale spans 1 ± randomSize: with randomSize 0.2 and table value 0.75, 1 - 0.2 + 0.75
            // × 0.4 = 1.1.
            float randomRange = 0;
            if (firstTime)
            {
                randomRange = 1 + Random.Range(-pickedType.randomSize, pickedType.randomSize);
            }
            else
            {
                randomRange = 1 - pickedType.randomSize + randomValues[currentRandomValue] * 2 * pickedType.randomSize;
            }
            newDec.transform.localScale = newDec.transform.localScale * randomRange;


            //Avoid decoration on roadblock:
            if (decorationClass.avoidGrid)
            {
                // Moves along world x and z, not the road axes, each by up to maxDist either way;
                // a table value of 0.25 gives -0.3 + 0.15 = -0.15, and table mode uses two cursor
                // steps.
                float decorationShift = 0;
                float random = 0;
                float maxDist = 0.3f; //Min: 0.15 (0.15) Max: 0.4 (0.3 > 50)
                if(firstTime)
                {
                    decorationShift = Random.Range(-maxDist, maxDist);
                    random = Random.Range(-maxDist, maxDist);
                }
                else
                {
                    currentRandomValue = (currentRandomValue + 1) % (randomNUMS);
                    decorationShift = -maxDist + randomValues[currentRandomValue] * 2 * maxDist;
                    currentRandomValue = (currentRandomValue + 1) % (randomNUMS);
                    random = -maxDist + randomValues[currentRandomValue] * 2 * maxDist;
                }

                float newPos = newDec.transform.position.x + decorationShift;
                Vector3 tempVector = newDec.transform.position;
                tempVector.x = newPos;
                newDec.transform.position = tempVector;

                float newPos2 = newDec.transform.position.z + random;
                Vector3 tempVector2 = newDec.transform.position;
                tempVector2.z = newPos2;
                newDec.transform.position = tempVector2;
            }


            newDec.transform.parent = dParent.transform;

            // Decorations that name a point of interest register with the mission manager; water
            // decorations pass their meshes to the foam generator.
            if (decorationClass.pointOfInterest != "")
            {
                mm.addPOI(decorationClass);
            }

            if (decorationClass.terrainType == TERRAINTYPES.isWater)
            {
                foamGen.AddFoam(decorationClass.decorationMeshes);
            }

            // Stays 0 with Unity draws; in table mode the next table value goes to Initialize.
            float wavingValue = 0;
            if (!firstTime) //RandomValues
            {
                currentRandomValue = (currentRandomValue + 1) % (randomNUMS);
                wavingValue = randomValues[currentRandomValue];
            }

            decorationClass.Initialize(firstTime, wavingValue);

            //Cleanup:
            placedDecorationsArray.Add(newDec.GetComponent<Decoration>());
            // These BigRace decorations are hidden only after being recorded, so they remain in
            // placedDecorationsArray and placedDecorations.
            if (MissionManager.challenge == (int)CHALLENGES.C8_BigRace && newDec.name.StartsWith("viareggioDeco")) // VIAREGGIO
            {
                newDec.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns true for the start list when (roadLength - index) / roadLength is below a threshold
    /// from 0.25 to 0.75; the table cursor advances even when firstTime is set. With roadLength
    /// 100, index 90 gives 0.1, always start; index 20 gives 0.8, always end; index 50 gives 0.5,
    /// either.
    /// </summary>
    public virtual bool PickDecorationArray(List<Decoration> startDecorationsArray, List<Decoration> endDecorationsArray, int distanceIndex, int roadLength)
    {

        bool pickFromPickedTypeArr = false;

        //Always pick from current location.
        currentRandomValue = (currentRandomValue + 1) % (randomNUMS);
        float random = 0;
        if (firstTime)
        {
            random = 0.5f + Random.Range(-0.25f, 0.25f);
        }
        else
        {
            random = 0.5f + (-0.25f +randomValues[currentRandomValue] * 0.5f);
        }

        //distanceIndex: road to end.
        distanceIndex = roadLength - distanceIndex;
        //test other direction
        if (distanceIndex * 1f / roadLength < random)
        {
            pickFromPickedTypeArr = true;
        }
        else
        {
            pickFromPickedTypeArr = false;
        }
        return pickFromPickedTypeArr;
    }

    /// <summary>
    /// Draws up to 150 candidates and stops at the first that passes rarity, row and distance; if
    /// none passes, the last draw is returned anyway. startLocation here is the flag from
    /// PickDecorationArray, not the field.
    /// </summary>
    public virtual int PickDecorationIndex(List<Decoration> chosenDecorationArray, int distanceIndex, int roadLength, bool right, bool startLocation , int row)
    {
        int maxTryCounter = 150;
        int tryCounter = 0;

        int randomDecIndex = 0;
        float distanceFactor = 0;

        //distanceIndex: road to end.
        distanceIndex = roadLength - distanceIndex;

        // Measures distance from the list's own location: with roadLength 100 and index 70 it is
        // 0.3 for a start list and 0.7 for an end list.
        if (startLocation )
        {
            distanceFactor = (distanceIndex * 1f) / roadLength;
        }
        else
        {
            distanceFactor = 1f - ((distanceIndex * 1f) / roadLength);
        }

        while (tryCounter < maxTryCounter)
        {
            tryCounter++;

            if (firstTime)
            {
                // Table mode takes floor(value × Count), so 0.6 with 5 entries gives 3; either way
                // the list must hold at least one entry.
                randomDecIndex = Random.Range(0, chosenDecorationArray.Count);
            }
            else
            {
                currentRandomValue = (currentRandomValue + 1) % (randomNUMS);
                randomDecIndex = Mathf.FloorToInt(randomValues[currentRandomValue] * chosenDecorationArray.Count);
            }

            Decoration discSelected = null;
            // A null entry ends the search with index 0.
            if(chosenDecorationArray[randomDecIndex] != null)
            {
                discSelected = chosenDecorationArray[randomDecIndex];
            }
            else
            {
                Debug.Log("Missing decoration at " + randomDecIndex + " in " + chosenDecorationArray);
                return 0;
            }


            // Rarity is the chance of rejection: rarity 0.9 passes about one Unity draw in ten;
            // table mode rolls from randomPercentages with its own cursor.
            bool rareDiceRoll = false;
            if (firstTime)
            {
                rareDiceRoll = discSelected.rarity < Random.value;
            }
            else
            {
                currentRandomPercentage = (currentRandomPercentage + 1) % (randomNUMS); //random vlaues. percentages.
                rareDiceRoll = discSelected.rarity < randomPercentages[currentRandomPercentage];
            }

            // Row bounds are inclusive and distance bounds exclusive: with distanceFromStart (0.2,
            // 0.8), a factor of 0.2 fails.
            if (rareDiceRoll && (row >= discSelected.rowSpawnMin && row <= discSelected.rowSpawnMax) && (distanceFactor>discSelected.distanceFromStart.x &&  distanceFactor<discSelected.distanceFromStart.y))
            {
                break;
            }

        }
        return randomDecIndex;
    }
}
