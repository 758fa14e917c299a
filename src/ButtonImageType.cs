/// <summary>
/// How a button image is drawn: sliced sprite, plain sprite, or fixed.
/// </summary>
public enum ButtonImageType : int
{
    SlicedSprite,
    Sprite,
    Fixed
}
