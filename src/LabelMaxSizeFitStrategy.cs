/// <summary>
/// How a label fits its maximum size: word wrap, word cut, or smaller font.
/// </summary>
public enum LabelMaxSizeFitStrategy{
	WordWrap,
	WordCut,
	DecreaseFontSize
}
