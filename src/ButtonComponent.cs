/*
 * Builds a configurable button from a prefab and lays it out from ButtonComponentData.
 * SaveObjectsReferences looks up the sprites, collider, content holder, two labels and icon once,
 * and ApplyProperties relies on those fields. ApplyProperties then redraws in a fixed order:
 * sprites, label and icon content, placement of up to three content items along one axis, sizing
 * of the sprites and collider to fit the content, and finally positioning by the anchor. SetText
 * writes the label texts into Data and reruns that whole pass. The Button property exposes the
 * ButtonMultiSprites behaviour found on the root.
 */
using System;
using UnityEngine;
using DorviLor;
using RalvoNo;

public class ButtonComponent : AbstractComponentFromPrefab<ButtonComponentData>, TextField
{
    /// <summary>
    /// Added to the content bounds in GetSize, so content measuring 100×30 yields 140×70 before the
    /// minimum and maximum clamps.
    /// </summary>
    private readonly Vector2 OUTER_PADDING = new Vector2(40, 40);
    private tk2dBaseSprite _backgroundSprite;
    private tk2dBaseSprite _borderSprite;
    /// <summary>
    /// ButtonMultiSprites on the component root. Button returns it, and SetBackgroundSprite
    /// rewrites its images array.
    /// </summary>
    private ButtonMultiSprites _buttonMultiSprite;
    private BoxCollider _collider;
    private GameObject _content;
    private tk2dSprite _iconSprite;
    private LabelComponent _labelComponentOne;
    private LabelComponent _labelComponentTwo;

    public override string PrefabPath
    {
        get { return "Prefabs/Components/ButtonComponent"; }
    }

    public ButtonBase Button
    {
        get { return _buttonMultiSprite; }
    }


    /////////////////////////////////////////////////////////
    // PUBLIC METHODS
    /////////////////////////////////////////////////////////

    public override void ApplyProperties()
    {
        // Order matters. Labels get their text before LocateContent measures them, items are
        // placed before AdjustSize reads the content bounds, and AdjustSize sets the collider size
        // that LocateButtonAccordingToAnchor then reads.
        SetBorderSprite();
        SetBackgroundSprite();
        SetContent();
        LocateContent();
        AdjustSize();
        LocateButtonAccordingToAnchor();
    }

    /// <summary>
    /// Must run before ApplyProperties, because every private reference used there is filled here.
    /// Paths are relative to ComponentGameObject, with "inner" holding the background and
    /// "inner/Content" holding the labels and icon.
    /// </summary>
    public override void SaveObjectsReferences()
    {
        Transform inner = ComponentGameObject.transform.Find("inner");

        _buttonMultiSprite = ComponentGameObject.GetComponent<ButtonMultiSprites>();

        // Fixed keeps the prefab's sliced sprites. Any other image type adds plain tk2dSprite
        // components to the border and inner objects and removes the sliced sprites from the root
        // and from inner.
        if (Data.ButtonImageType == ButtonImageType.Fixed)
        {
            _borderSprite = Find<tk2dSlicedSprite>("inner/Border");
            _backgroundSprite = inner.GetComponent<tk2dSlicedSprite>();
        }
        else
        {
            _borderSprite = ComponentGameObject.transform.Find("inner/Border").gameObject.AddComponent<tk2dSprite>();
            _backgroundSprite = inner.gameObject.AddComponent<tk2dSprite>();


            // Unity allows only DestroyImmediate outside play mode, so the editor path removes the
            // components at once.
            if (Application.isPlaying)
            {
                UnityEngine.Object.Destroy(ComponentGameObject.GetComponent<tk2dSlicedSprite>());
                UnityEngine.Object.Destroy(inner.GetComponent<tk2dSlicedSprite>());
            }
            else
            {
                UnityEngine.Object.DestroyImmediate(ComponentGameObject.GetComponent<tk2dSlicedSprite>());
                UnityEngine.Object.DestroyImmediate(inner.GetComponent<tk2dSlicedSprite>());
            }
        }

        _collider = ComponentGameObject.GetComponentInChildren<BoxCollider>();
        _content = ComponentGameObject.transform.Find("inner/Content").gameObject;
        _labelComponentOne = Find<LabelComponent>("TxtLabelOne", _content);
        _labelComponentTwo = Find<LabelComponent>("TxtLabelTwo", _content);
        _iconSprite = Find<tk2dSprite>("Icon", _content);
        // Icon visibility is set here and set again in SetContent on each ApplyProperties.
        _iconSprite.gameObject.SetActive(Data.HasIcon);
    }

    public override void ShowInEditor()
    {
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    /// <summary>
    /// A '*' splits the text across both labels: "Buy*100" gives TextOne "Buy" and TextTwo "100".
    /// Only the first '*' divides, so "a*b*c" gives "a" and "b*c". Without a '*', only TextOne
    /// changes and TextTwo keeps its previous value.
    /// </summary>
    public void SetText(string text)
    {
        int dividerPos = text.IndexOf("*");

        if (dividerPos == -1)
        {
            Data.TextOne = text;
        }
        else
        {
            Data.TextOne = text.Substring(0, dividerPos);
            Data.TextTwo = text.Substring(dividerPos + 1);
        }

        ApplyProperties();
    }


    /////////////////////////////////////////////////////////
    // PRIVATE METHODS
    /////////////////////////////////////////////////////////

    private void AdjustSize()
    {
        // With a border, the border is sized to the content and the background grows in proportion
        // by BackgroundSpriteScale. Otherwise the background itself is sized.
        Vector2 size = GetSize();

        if (Data.HasBorderSprite)
        {
            var scaler = new ComponentResizer(_borderSprite, size);
            scaler.ResizeWithProportionalGrowth(Data.BackgroundSpriteScale.x, Data.BackgroundSpriteScale.y,
                _backgroundSprite);
        }
        else
        {
            var scaler = new ComponentResizer(_backgroundSprite, size);
        }


        // The collider is scaled per axis from the same size. For example, 140×70 with a ratio of
        // (1, 0.5) gives a 140×35 collider.
        _collider.size = new Vector2(size.x * Data.ColliderSizeRatio.x, size.y * Data.ColliderSizeRatio.y);
    }

    /// <summary>
    /// Measures the whole content hierarchy, adds OUTER_PADDING, and then clamps the result.
    /// </summary>
    private Vector2 GetSize()
    {
        Vector2 size = GameObjectUtils.GetBoundsRecursively(_content).size.ToVector2() + OUTER_PADDING;

        //Clamp
        size.x = (size.x > Data.MaximumSize.x ? Data.MaximumSize.x : size.x);
        size.y = (size.y > Data.MaximumSize.y ? Data.MaximumSize.y : size.y);
        // The minimum is applied after the maximum, so MinimumSize wins when it exceeds
        // MaximumSize. For example, content 100×30 padded to 140×70 with a maximum of (120, 200)
        // and a minimum of (50, 80) ends as 120×80.
        size.x = (size.x < Data.MinimumSize.x ? Data.MinimumSize.x : size.x);
        size.y = (size.y < Data.MinimumSize.y ? Data.MinimumSize.y : size.y);
        return size;
    }

    private void LocateButtonAccordingToAnchor()
    {
        // Resetting to this transform's position first means repeated ApplyProperties calls apply
        // the anchor offset from the same base and do not accumulate it.
        ComponentGameObject.transform.position = transform.position;
        ComponentGameObject.transform.position = GameObjectUtils.GetPositionAccordToAnchor(_collider.bounds,
            Data.Anchor,
            ComponentGameObject.transform.position);
    }

    private void LocateContent()
    {
        // Selects which axis LocateInOrder works on: x for Horizontal and y for Vertical. Only
        // that coordinate of each item's local position is replaced.
        Func<Vector2, float> getPositionValue = null;
        Func<Vector3, float, Vector3> modifyPositionValueDelegate = null;


        switch (Data.ContentLayout)
        {
            case ContentLayout.Horizontal:
                getPositionValue = (vector2) => vector2.x;
                modifyPositionValueDelegate = (vector3, value) => new Vector3(value, vector3.y, vector3.z);
                break;
            case ContentLayout.Vertical:
                getPositionValue = (vector2) => vector2.y;
                modifyPositionValueDelegate =
                    (vector3, value) => new Vector3(vector3.x, value, vector3.z);
                break;
        }

        // IconPosition decides whether the icon comes first, between the labels, or last. The icon
        // is always centred on its slot, while both labels use Data.TextAnchor.
        switch (Data.IconPosition)
        {
            case IconPosition.LeftOrDown:
                LocateInOrder(_iconSprite.gameObject, _labelComponentOne.gameObject, _labelComponentTwo.gameObject,
                    TextAnchor.MiddleCenter, Data.TextAnchor, Data.TextAnchor, getPositionValue,
                    modifyPositionValueDelegate);
                break;
            case IconPosition.Center:
                LocateInOrder(_labelComponentOne.gameObject, _iconSprite.gameObject, _labelComponentTwo.gameObject,
                    Data.TextAnchor, TextAnchor.MiddleCenter, Data.TextAnchor, getPositionValue,
                    modifyPositionValueDelegate);
                break;
            case IconPosition.RightOrUp:
                LocateInOrder(_labelComponentOne.gameObject, _labelComponentTwo.gameObject, _iconSprite.gameObject,
                    Data.TextAnchor, Data.TextAnchor, TextAnchor.MiddleCenter, getPositionValue,
                    modifyPositionValueDelegate);
                break;
        }
    }

    private void LocateInOrder(GameObject first, GameObject second, GameObject third,
        TextAnchor firstAnchor, TextAnchor secondAnchor, TextAnchor thirdAnchor,
        Func<Vector2, float> getPositionValue,
        Func<Vector3, float, Vector3> modifyPositionValueDelegate)
    {
        // Inactive items count as zero-size bounds, so they take no space and add no padding.
        Bounds firstObjectBounds = first.activeSelf
            ? GameObjectUtils.GetBounds(first, true, true)
            : new Bounds(Vector3.zero, Vector3.zero);
        Bounds secondObjectBounds = second.activeSelf
            ? GameObjectUtils.GetBounds(second, true, true)
            : new Bounds(Vector3.zero, Vector3.zero);
        Bounds thirdObjectBounds = third.activeSelf
            ? GameObjectUtils.GetBounds(third, true, true)
            : new Bounds(Vector3.zero, Vector3.zero);
        var innerPadding = getPositionValue(Data.ContentInnerPadding);
        float firstPivot = getPositionValue(firstObjectBounds.size);
        float secondPivot = getPositionValue(secondObjectBounds.size);
        float thirdPivot = getPositionValue(thirdObjectBounds.size);
        // Counts the items with nonzero extent on the chosen axis. The padding is inserted only
        // between those items.
        int objectsActive = (firstPivot > 0 ? 1 : 0) + (secondPivot > 0 ? 1 : 0) + (thirdPivot > 0 ? 1 : 0);

        if (objectsActive > 0)
        {
            // The row is centred on zero. For example, sizes 60, 100 and 0 with padding 10 give 2
            // active items and a length of 170, so the row starts at -85. The second item starts
            // at -85+10+60 = -15 and the third at -15+10+100 = 95.
            float size = firstPivot + secondPivot + thirdPivot + ((objectsActive - 1) * innerPadding);
            float value = -(size / 2);

            SetPosition(first, firstAnchor, value, firstPivot, modifyPositionValueDelegate);
            // Padding is added only after an object with a size, matching the total length above.
            value += (firstPivot > 0 ? innerPadding : 0) + firstPivot;
            SetPosition(second, secondAnchor, value, secondPivot, modifyPositionValueDelegate);
            value += (secondPivot > 0 ? innerPadding : 0) + secondPivot;
            SetPosition(third, thirdAnchor, value, thirdPivot, modifyPositionValueDelegate);
        }
    }

    /// <summary>
    /// value is the slot's leading edge. Centre anchors move the item by half its size and right
    /// anchors by its full size, so text pivoted at its centre or right edge still fills the slot.
    /// With the first slot above, a centred icon of size 60 lands at -85+30 = -55.
    /// </summary>
    private void SetPosition(GameObject objectToPosition, TextAnchor anchor, float value, float size,
        Func<Vector3, float, Vector3> modifyPositionValueDelegate)
    {
        if (anchor == TextAnchor.UpperCenter || anchor == TextAnchor.MiddleCenter ||
            anchor == TextAnchor.LowerCenter)
        {
            value += (size) / 2;
        }
        else if (anchor == TextAnchor.UpperRight || anchor == TextAnchor.MiddleRight ||
                 anchor == TextAnchor.LowerRight)
        {
            value += (size);
        }

        objectToPosition.transform.localPosition =
            modifyPositionValueDelegate.Invoke(objectToPosition.transform.localPosition, value);
    }

    private void SetBackgroundSprite()
    {
        // Locked sprite data replaces the button's image list with a single entry that pairs the
        // background sprite with the locked sprite id.
        if (Data.BackgroundLockedSpriteData != null && Data.BackgroundLockedSpriteData.HasData)
        {
            // Resize arrays
            Array.Resize(ref _buttonMultiSprite.images, 1);

            _buttonMultiSprite.images[0] = new ButtonMultiSprites.ButtonImage(_backgroundSprite,
                Data.BackgroundLockedSpriteData.SpriteId);
        }

        if (Data.BackgroundSpriteData != null && Data.BackgroundSpriteData.HasData)
        {
            // The locked flag is cleared while the normal background sprite is applied and
            // UpdateNormalState runs, then restored if it was set.
            bool locked = Button.locked;
            Button.locked = false;
            Data.BackgroundSpriteData.SetSprite(_backgroundSprite);

            _buttonMultiSprite.UpdateNormalState();

            if (locked)
            {
                Button.locked = true;
            }
        }
    }

    private void SetBorderSprite()
    {
        // Without border sprite data the border is left untouched. With data, HasBorderSprite
        // either applies the sprite or hides the border object.
        if (Data.BorderSpriteData != null && Data.BorderSpriteData.HasData)
        {
            if (Data.HasBorderSprite)
            {
                Data.BorderSpriteData.SetSprite(_borderSprite);
            }
            else
            {
                _borderSprite.gameObject.SetActive(false);
            }
        }
    }

    private void SetContent()
    {
        // Each label is activated or hidden on every pass. Styling is pushed into the label's Data
        // only while the label is shown, followed by the label's own ApplyProperties.
        _labelComponentOne.gameObject.SetActive(Data.HasTextOne);

        if (Data.HasTextOne)
        {
            _labelComponentOne.Data.Anchor = Data.TextAnchor;
            _labelComponentOne.Data.Scale = Data.TextScale;
            _labelComponentOne.Data.LabelMaxLengthFitStrategy = Data.TextMaxLengthFitStrategy;
            _labelComponentOne.Data.MaxLength = Data.TextMaxLength;
            _labelComponentOne.Data.TopColor = Data.TextOneTopColor;
            _labelComponentOne.Data.BottomColor = Data.TextOneBottomColor;
            _labelComponentOne.Data.StrokeColor = Data.TextOneStrokeColor;
            _labelComponentOne.Data.Text = Data.TextOne;

            _labelComponentOne.ApplyProperties();
        }

        _labelComponentTwo.gameObject.SetActive(Data.HasTextTwo);

        if (Data.HasTextTwo)
        {
            _labelComponentTwo.Data.Anchor = Data.TextAnchor;
            _labelComponentTwo.Data.Scale = Data.TextScale;
            _labelComponentTwo.Data.LabelMaxLengthFitStrategy = Data.TextMaxLengthFitStrategy;
            _labelComponentTwo.Data.MaxLength = Data.TextMaxLength;
            _labelComponentTwo.Data.TopColor = Data.TextTwoTopColor;
            _labelComponentTwo.Data.BottomColor = Data.TextTwoBottomColor;
            _labelComponentTwo.Data.StrokeColor = Data.TextTwoStrokeColor;
            _labelComponentTwo.Data.Text = Data.TextTwo;

            _labelComponentTwo.ApplyProperties();
        }

        // Icon sprite data is applied only when the icon is shown, using the sprite collections in
        // SpriteCollectionDatas. The icon is then sized to IconSize.
        _iconSprite.gameObject.SetActive(Data.HasIcon);

        if (Data.HasIcon && Data.IconSpriteData != null && Data.IconSpriteData.HasData)
        {
            Data.IconSpriteData.SetSprite(_iconSprite, Data.SpriteCollectionDatas);
            var resizer = new ComponentResizer(_iconSprite, Data.IconSize);
        }
    }
}
