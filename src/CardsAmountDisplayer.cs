/*
 * Switches a card-count label and its stroke between their original colors and configured
 * out-of-limit colors. Awake records the originals so that UpdateColor(false) can restore them,
 * and the stroke uses a single color for both gradient slots.
 */
using UnityEngine;

public class CardsAmountDisplayer : MonoBehaviour
{
    public tk2dTextMesh text;
    public tk2dTextMesh stroke;

    private Color _normalTextColor1;
    private Color _normalTextColor2;
    private Color _normalStrokeColor;

    public Color outLimitTextColor1 = Color.white;
    public Color outLimitTextColor2 = Color.white;
    public Color outLimitStrokeColor = Color.white;

    private void Awake()
    {
        _normalTextColor1 = text.color;
        _normalTextColor2 = text.color2;
        _normalStrokeColor = stroke.color;
    }

    public void UpdateColor(bool outOfLimits)
    {
        text.color = outOfLimits ? outLimitTextColor1 : _normalTextColor1;
        text.color2 = outOfLimits ? outLimitTextColor2 : _normalTextColor2;
        stroke.color = outOfLimits ? outLimitStrokeColor : _normalStrokeColor;
        stroke.color2 = outOfLimits ? outLimitStrokeColor : _normalStrokeColor;
        // tk2d text meshes only show color changes after Commit rebuilds them.
        text.Commit();
        stroke.Commit();
    }
}
