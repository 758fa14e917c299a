/*
 * Updates the bar as its base does, then writes the raw current value to every text mesh.
 */
using UnityEngine;


public class StatusBarText : StatusBarBase
{
    public tk2dTextMesh[] text;

    public override void setRatio(float current, float max)
    {
        base.setRatio(current, max);

        int i = -1;
        while (++i < text.Length)
        {
            text[i].SetText(current.ToString());
        }
    }
}
