/*
 * Frames a center object with four sliced sprites, filling the area around it out to size. Resize
 * runs on Awake unless disabled. It first snaps the center's bounds to whole units, then puts left
 * and right on its side edges and top and bottom on its upper and lower edges. Each side is as
 * thick as its borders, or thicker if the frame would otherwise stop short of half of size from
 * the center.
 */
using UnityEngine;

public class SimpleSpot : MonoBehaviour 
{
	public GameObject center;
    public tk2dSlicedSprite top;
	public tk2dSlicedSprite bottom;
	public tk2dSlicedSprite left;
	public tk2dSlicedSprite right;
    public bool recursive;
	public bool resizeOnAwake = true;
    public bool ignoreDeactivated = true;
	public Vector2 size = new Vector2(960f, 640f);

    void Awake()
	{
		if (this.resizeOnAwake)
		{
			Resize();
		}
	}

	public void Resize()
	{
        Bounds centerLimits = CalculateBounds();
        // left
        ApplySize(this.left, centerLimits, true, 0, -1);
        // right
        ApplySize(this.right, centerLimits, true, 0, 1);

        // Left and right must be sized first, since top and bottom span the center width plus both
        // side widths so the corners are covered.
        float offset = this.left.dimensions.x + this.right.dimensions.x;
        // up
        ApplySize(this.top, centerLimits, false,  offset, 1);
        // down
        ApplySize(this.bottom, centerLimits, false,  offset, -1);
	}
	
	private Bounds CalculateBounds()
	{
        Bounds bounds = ExtensionMethod.CalculateBounds(center, this.recursive, this.ignoreDeactivated);

        // A fractional width or height is removed by rescaling the center. For example, width
        // 100.4 at scale 1 becomes scale about 0.996, and the bounds are measured again.
        if ((int)bounds.size.x != bounds.size.x || (int)bounds.size.y != bounds.size.y)
        {
            Vector3 scale = center.transform.localScale;

            scale.x = Mathf.Round(bounds.size.x) * scale.x / bounds.size.x;
            scale.y = Mathf.Round(bounds.size.y) * scale.y / bounds.size.y;

            center.transform.localScale = scale;

            bounds = ExtensionMethod.CalculateBounds(center, this.recursive, this.ignoreDeactivated);
        }

        return bounds;
	}

    private void ApplySize(tk2dSlicedSprite side, Bounds centerLimits, bool isHorizontal, float offset, float flip)
    {
        Vector2 finalSize = Vector2.zero;
        Vector3 pos = side.gameObject.transform.position;

        if (isHorizontal)
        {
            pos.y = centerLimits.center.y;
            pos.x = centerLimits.center.x + centerLimits.size.x * 0.5f * flip;

            finalSize.y = centerLimits.size.y + offset;
            finalSize.x = side.borderLeft + side.borderRight;
            // Example: size.x 960, center width 400 and borders totalling 40 give 200 + 40 < 480,
            // so the width becomes 480 - 200 = 280.
            if (centerLimits.size.x * 0.5f + finalSize.x < size.x * 0.5f)
            {
                finalSize.x = size.x * 0.5f - centerLimits.size.x * 0.5f;
            }
        }
        else
        {
            pos.x = centerLimits.center.x;
            pos.y = centerLimits.center.y + centerLimits.size.y * 0.5f * flip;

            finalSize.x = centerLimits.size.x + offset;
            finalSize.y = side.borderTop + side.borderBottom;
            if (centerLimits.size.y * 0.5f + finalSize.y < size.y * 0.5f)
            {
                finalSize.y = size.y * 0.5f - centerLimits.size.y * 0.5f;
            }
        }

        // Dimensions are rounded up to whole units.
        finalSize.x = Mathf.Ceil(finalSize.x);
        finalSize.y = Mathf.Ceil(finalSize.y);

        side.dimensions = finalSize;

        side.gameObject.transform.position = pos;
    }
}
