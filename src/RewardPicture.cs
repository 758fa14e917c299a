using UnityEngine;

/// <summary>
/// Shows a reward's picture inside a box: the reward's sprite is set on the box's tk2dSprite (its
/// own or a child's, added when there is none) and scaled to fit the box, keeping its proportions.
/// </summary>
public static class RewardPicture
{
    public static void SetReward(BoxCollider container, Reward reward)
    {
        tk2dSprite sprite = container.GetComponentInChildren<tk2dSprite>();
        if (sprite == null)
        {
            sprite = container.gameObject.AddComponent<tk2dSprite>();
        }

        sprite.SetSprite(reward.SpriteData.SpriteId);

        Vector3 bounds = sprite.CurrentSprite.GetUntrimmedBounds().size;
        if (bounds.x > 0 && bounds.y > 0)
        {
            float scale = Mathf.Min(container.size.x / bounds.x, container.size.y / bounds.y);
            sprite.scale = new Vector3(scale, scale, 1f);
        }
    }
}
