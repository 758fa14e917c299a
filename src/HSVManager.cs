/*
 * Tints a set of materials and text meshes with one HSV setting. Initialize must run first. It
 * gives each dynamic object its own material instance, because reading renderer.material copies
 * it, resets that color to white and adds it to materialToTint. It then records each text mesh's
 * two colors. ApplyHSV writes the shader parameters to every material and rebuilds the text colors
 * from the recorded ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class HSVManager : MonoBehaviour
{
    public List<tk2dTextMesh> textToTint;
    private List<TextColor> _textToTintColor;
    public List<Material> materialToTint;
    public List<GameObject> dynamicMaterialToTint;

    public void Initialize()
    {
        foreach (GameObject obj in dynamicMaterialToTint)
        {
            obj.renderer.material.color = Color.white;
            materialToTint.Add(obj.renderer.material);
        }

        _textToTintColor = new List<TextColor>();
        foreach (tk2dTextMesh text in textToTint)
        {
            _textToTintColor.Add(new TextColor(text.color, text.color2));
        }
    }

    /// <summary>
    /// Aplica os dados HSV em alguns objetos pré-definidos.
    /// </summary>
    /// <param name="hsv">Dados HSV para aplicar</param>
    public void ApplyHSV(HSVColor hsv)
    {
        int i = -1;
        while (++i < materialToTint.Count)
        {
            HSVColor.SetColor(materialToTint[i], hsv);
        }

        // Colors come from the stored originals, not the current ones, so repeated calls don't
        // stack; texts pair by index with the snapshot taken in Initialize.
        i = -1;
        while (++i < textToTint.Count)
        {
            tk2dTextMesh tmpText = textToTint[i];
            TextColor textColor = _textToTintColor[i];
            tmpText.color = HSVColor.ApplyHSV(textColor.color1, hsv);
            tmpText.color2 = HSVColor.ApplyHSV(textColor.color2, hsv);
            tmpText.Commit();
        }
    }

    /// <summary>
    /// Armazena as duas cores utilizadas de um tk2dTextMesh
    /// </summary>
    private class TextColor
    {
        public Color color1;
        public Color color2;

        public TextColor(Color color1, Color color2)
        {
            this.color1 = color1;
            this.color2 = color2;
        }
    }
}
