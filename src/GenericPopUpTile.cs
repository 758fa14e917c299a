/*
 * Sets a tile's sprite by name and shows an amount as a SoftCash reward on the linked RewardTile.
 */
using UnityEngine;

public class GenericPopUpTile : MonoBehaviour
{
    public RewardTile rewardTile;

    public tk2dSprite image;

    public void SetImage(string imageName)
    {
        if (imageName != null && image != null)
        {
            image.SetSprite(imageName);
        }
    }

    public void SetRewardAmount(string value)
    {
        if (rewardTile != null)
        {
            // int.Parse throws on null or non-numeric text: "12" works, while "12a" throws
            // FormatException.
            rewardTile.FillData(new Reward("SoftCash", null, int.Parse(value)));
        }
    }
}
