/*
 * Serialized settings that ButtonComponent reads on every ApplyProperties. They cover sprite data
 * for the locked background, background, border and icon, the content axis and icon order, padding
 * and size limits, the collider ratio, and text styling for the two labels.
 */
using UnityEngine;
using DorviLor;
using RalvoNo;

public class ButtonComponentData : AbstractComponentData
{
    [SerializeField]
    public SpriteData BackgroundLockedSpriteData;
    [SerializeField]
    public SpriteData BackgroundSpriteData;
    [SerializeField]
    public SpriteData BorderSpriteData;
    [SerializeField]
    public SpriteData IconSpriteData;

    public TextAnchor Anchor = TextAnchor.MiddleCenter;
    /// <summary>
    /// Fixed keeps the prefab's sliced sprites. Other values make SaveObjectsReferences swap them
    /// for plain sprites.
    /// </summary>
    public ButtonImageType ButtonImageType;
    public ContentLayout ContentLayout;
    public Vector2 BackgroundSpriteScale = Vector2.one;
    /// <summary>
    /// Only the component on the layout axis is used, as the gap between visible content items.
    /// </summary>
    public Vector2 ContentInnerPadding = Vector2.zero;
    public Vector2 ColliderSizeRatio = Vector2.one;
    public Vector2 MinimumSize = Vector3.zero;
    /// <summary>
    /// Caps the padded content size per axis in GetSize. MinimumSize is applied afterwards and wins
    /// on conflict.
    /// </summary>
    public Vector2 MaximumSize = Vector2.zero;

    /// <summary>
    /// Used as the anchor of both labels and as their slot alignment in LocateInOrder.
    /// </summary>
    public TextAnchor TextAnchor = TextAnchor.MiddleLeft;
    public Vector3 TextScale = Vector3.one;
    public LabelMaxSizeFitStrategy TextMaxLengthFitStrategy = LabelMaxSizeFitStrategy.DecreaseFontSize;
    public int TextMaxLength = 0;
    public bool HasBorderSprite = true;
    public bool HasIcon = false;
    public bool HasTextOne = false;
    public bool HasTextTwo = false;
    public IconPosition IconPosition = IconPosition.LeftOrDown;
    public Vector2 IconSize = new Vector2(60, 60);
    public tk2dSpriteCollectionData[] SpriteCollectionDatas = new tk2dSpriteCollectionData[1];
    /// <summary>
    /// SetText overwrites these, and they reach the labels only while HasTextOne or HasTextTwo is
    /// set.
    /// </summary>
    public string TextOne = "TextOne";
    public string TextTwo = "TextTwo";
    public Color TextOneBottomColor = Color.white;
    public Color TextOneStrokeColor = Color.black;
    public Color TextOneTopColor = Color.white;
    public Color TextTwoBottomColor = Color.white;
    public Color TextTwoStrokeColor = Color.black;
    public Color TextTwoTopColor = Color.white;
}
