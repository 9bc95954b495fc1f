/*
 * Finds the sprite for an icon name through parallel name and sprite arrays, swapping indexes 0
 * and 1 when the ControllerManager on this object asks for Japan-style controls.
 */
using UnityEngine;

public class IconManager : MonoBehaviour
{
    int iconIndex;
    int i;
    public string[] name_icons;
    public Sprite[] xboxIcons;

    public Sprite GetIcon(string name_icon)
    {
        IndexOf(name_icon);
        // A name that is not found leaves the index at -1 and returns null.
        return iconIndex >= 0 ? xboxIcons[iconIndex] : null;
    }

    void IndexOf(string name_icon)
    {
        iconIndex = -1;
        i = 0;
        while (i < name_icons.Length)
        {
            // There is no break, so the last matching name wins.
            if (name_icons[i].Equals(name_icon))
            {
                iconIndex = i;
            }
            i++;
        }
        if(GetComponent<LanleLia.Controller.ControllerManager>().useJapanStyleControl)
        {
            if(iconIndex == 0)    iconIndex = 1;
            else if(iconIndex == 1) iconIndex = 0;
        }
    }
}
