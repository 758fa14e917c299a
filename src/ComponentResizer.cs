/*
 * Resizes a reference tk2d sprite to new dimensions and then resizes other sprites so they follow
 * the reference's change. The constructor records the reference's old size before applying the new
 * one. Every Resize method reads that stored pair, so one instance describes one change and can be
 * applied to any number of sprite groups. Sliced sprites are sized through their dimensions and
 * other sprites through their scale.
 */
using UnityEngine;

public class ComponentResizer {
    private readonly Vector2 _newDimensions;
    private readonly Vector2 _referenceSpriteLastSize;
		
    public ComponentResizer(tk2dBaseSprite referenceSprite, Vector2 newDimensions) {
        // The old size has to be read before SetSize below overwrites it, or the growth would
        // always come out as zero.
        _referenceSpriteLastSize = GetSize(referenceSprite);
        _newDimensions = newDimensions;
        SetSize(referenceSprite, newDimensions.x, newDimensions.y);
    }

    public void ResizeWithFixedGrowth(params tk2dBaseSprite[] sprites) {
        foreach (var sprite in sprites) {
            var spriteSize = GetSize(sprite);
            // diff is old minus new, so subtracting it adds the reference's growth: old 100 and
            // new 140 give a diff of -40, and a sprite 60 wide becomes 100.
            var diff = _referenceSpriteLastSize - _newDimensions;
            SetSize(sprite, spriteSize.x - diff.x, spriteSize.y - diff.y);
        }
    }
		
    public void ResizeWithProportionalGrowth(params tk2dBaseSprite[] sprites) {
        foreach (var sprite in sprites) {
            var spriteSize = GetSize(sprite);
            SetSize(sprite, CalculateNewSize(_newDimensions.x, _referenceSpriteLastSize.x, spriteSize.x, sprite.scale.x, 1.0f), CalculateNewSize(_newDimensions.y, _referenceSpriteLastSize.y, spriteSize.y, sprite.scale.y, 1.0f));
        }
    }
    
	public void ResizeWithFixedGrowth(float ratioX, float ratioY, params tk2dBaseSprite[] sprites) {
        foreach (var sprite in sprites) {
            var spriteSize = GetSize(sprite);
            // This is the same growth, scaled per axis: a ratioX of 0.5 turns a growth of 40 into
            // 20.
            var diff = _referenceSpriteLastSize - _newDimensions;
            SetSize(sprite, spriteSize.x - diff.x*ratioX, spriteSize.y - diff.y*ratioY);
        }
    }
    
    public void ResizeWithProportionalGrowth(float ratioX, float ratioY, params tk2dBaseSprite[] sprites) {
        foreach (var sprite in sprites) {
            var spriteSize = GetSize(sprite);
            SetSize(sprite, CalculateNewSize(_newDimensions.x, _referenceSpriteLastSize.x, spriteSize.x, sprite.scale.x, ratioX), CalculateNewSize(_newDimensions.y, _referenceSpriteLastSize.y, spriteSize.y, sprite.scale.y, ratioY));
        }
    }
		
    private Vector2 GetSize(tk2dBaseSprite sprite) {
        var slicedSprite = sprite as tk2dSlicedSprite;
        return slicedSprite != null ? slicedSprite.dimensions : (Vector2)sprite.CurrentSprite.GetUntrimmedBounds().size;
    }
		
    public void SetSize(tk2dBaseSprite sprite, float sizeX, float sizeY) {
        var slicedSprite = sprite as tk2dSlicedSprite;
        if (slicedSprite != null) {
            slicedSprite.dimensions = new Vector2(sizeX, sizeY);
        } else {
            var spriteSize = GetSize(sprite);
            // Non-sliced sprites are stretched rather than resized: the requested size divided by
            // the size GetSize reports becomes the scale, and z is kept.
            sprite.scale = new Vector3(sizeX / spriteSize.x, sizeY / spriteSize.y, sprite.scale.z);
        }
    }
		
    private float CalculateNewSize(float referenceSpriteNewSize, float referenceSpriteLastSize, float currentSize, float currentScale, float ratio) {
        // This works out to currentSize plus (new - last) * ratio / currentScale. For example, new
        // 200, last 100, size 50, scale 2 and ratio 1 give (200 - (100 - 100)) / 2 = 100.
        return (referenceSpriteNewSize * ratio - (referenceSpriteLastSize * ratio - currentSize * currentScale)) / currentScale;
    }
}
