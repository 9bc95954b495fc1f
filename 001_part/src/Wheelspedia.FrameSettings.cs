using UnityEngine;


// This class really only exists to change the movement speed
// and the max length of the text in the frame


public partial class Wheelspedia : MonoBehaviour
{
    
    //caps the title length
    public int titleMaxLength = 20;
    
    // Movement speed
    public float scrollSpeed = 10;
}
