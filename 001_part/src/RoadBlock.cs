/*
 * Component that holds the data for one road segment: lane point transforms, optional scenery
 * renderers and foam meshes, sign texts, and flags giving its index and kind, for other code to
 * read and set.
 */
using System;
using UnityEngine;

[Serializable]
public class RoadBlock : MonoBehaviour
{
    public Transform[] leftPoints;
    public Transform[] middlePoints;
    public Transform[] rightPoints;

    public Renderer roadMesh;
    public Renderer rightGuardRail;
    public Renderer leftGuardRail;

    public Renderer rightRock;
    public Renderer leftRock;

    public Mesh rightFoam;
    public Mesh leftFoam;

    public Renderer rightSand;
    public Renderer leftSand;

    public Renderer bridge;

    public TextMesh topSignText;
    public TextMesh bottomSignText;

    public int blockIndex;
    public bool isBranch;
    public bool isFork;
    public bool isStraight;
    public bool isStop;
    public string stopTopic = "";
}
