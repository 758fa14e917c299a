/*
 * Shows a reward. For a potion, it hides the sprite and shows a separate picture that ModelLocator
 * loads from the "Potions" path. Any other reward sets the sprite by its id. The quantity is
 * written to two text meshes whose shared parent is activated.
 */
using UnityEngine;

public class RewardTile : MonoBehaviour
{
    public const string NON_SET_TEXT = "nonSetText";
    public const string IMG_KEY_IRON = "Key_Icon";
    public const string IMG_FLAG = "baderin_reward";
    public const string IMG_CARD_BOOSTER = "PaqueteDeCartas";
    public const string IMG_CARDS_REWARDED = "Units_Icon";
    public const string IMAGE_PATH = "Potions";

    public tk2dSprite sprite;

    public tk2dTextMesh quantity;
    public tk2dTextMesh quantityStroke;

    public GameObject potionPic;

	public void FillData(Reward reward)
	{
        if (reward.IsPotion)
        {
            sprite.gameObject.SetActive(false);
            potionPic.SetActive(true);

            ModelLocator.instance.ChangePicture(potionPic, reward.Potion.Image, IMAGE_PATH);
        }
        else
        {
            this.sprite.SetSprite(reward.SpriteData.SpriteId);
        }

        // The quantity group is the parent of quantity, and it is activated on every fill.
        quantity.transform.parent.gameObject.SetActive(true);
		quantity.text = reward.Quantity.ToString();
        quantityStroke.text = reward.Quantity.ToString();
        quantity.Commit();
        quantityStroke.Commit();
	}
}
