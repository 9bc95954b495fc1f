/*
 * An empty MonoBehaviour flagged to also run in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SceneViewCameraFollower : MonoBehaviour
{
}
