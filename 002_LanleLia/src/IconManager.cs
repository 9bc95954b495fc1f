using UnityEngine;

public class IconManager : MonoBehaviour
{
    int icon;
    int i;
    public string[] name_icons;
    public Sprite[] xboxIcons;

    public Sprite GetIcon(string name_icon)
    {
        IndexOf(name_icon);
        return icon >= 0 ? xboxIcons[icon] : null;
    }

    void IndexOf(string name_icon)
    {
        icon = -1;
        i = 0;
        // If several names match, the last one is used.
        while (i < name_icons.Length)
        {
            if (name_icons[i].Equals(name_icon))
            {
                icon = i;
            }
            i++;
        }
        // With Japanese-style controls, icon entries 0 and 1 are swapped, so the list order must
        // keep those two buttons first.
        if(GetComponent<LanleLia.Controller.ControllerManager>().useJapanStyleControl)
        {
            if(icon == 0)    icon = 1;
            else if(icon == 1) icon = 0;
        }
    }
}
