using UnityEngine;
using System;

/// <summary>
/// Auxiliar class for HSV manipulation
/// </summary>
[Serializable]
public class HSVColor
{
    public float hue = 0;
    public float saturation = 1;
    public float brightness = 1;

    /// <summary>
    /// Armazena os dados HSV no material definido.
    /// </summary>
    /// <param name="material">Material onde o dado será salvo</param>
    /// <param name="color">HSV Color com os dados a serem salvos</param>
    public static void SetColor(Material material, HSVColor color)
    {
        material.SetFloat("_HueShift", color.hue);
        material.SetFloat("_Sat", color.saturation);
        material.SetFloat("_Val", color.brightness);
    }

    /// <summary>
    /// Aplica os dados HSV na cor selecionada.
    /// Pode ser utilizado para aplica-los em TextMeshs
    /// </summary>
    /// <param name="color">Cor a ser manipulada</param>
    /// <param name="data">Dados com as informações da manipulação</param>
    /// <returns>Cor manipulada com os dados informados</returns>
    public static Color ApplyHSV(Color color, HSVColor data)
    {
        Color c = new Color();
        Vector3 col = new Vector3(data.hue, data.saturation, data.brightness); //Our input to the shader
        Vector3 rgb = new Vector3(color.r, color.g, color.b); //Input rgb pixel

        // Hue is taken in degrees; with saturation and brightness at 1 and hue 0, VSU is 1 and VSW
        // is 0, so the matrix reduces to identity.
        float VSU = col.z * col.y * Mathf.Cos(col.x * Mathf.Deg2Rad);
        float VSW = col.z * col.y * Mathf.Sin(col.x * Mathf.Deg2Rad);

        // These coefficients form the RGB matrix that rotates the colour around the luma axis,
        // using the same _HueShift, _Sat and _Val inputs that SetColor passes to the shader.
        c.r = (.299f * col.z + .701f * VSU + .168f * VSW) * rgb[0]
            + (.587f * col.z - .587f * VSU + .330f * VSW) * rgb[1]
            + (.114f * col.z - .114f * VSU - .497f * VSW) * rgb[2];
        c.g = (.299f * col.z - .299f * VSU - .328f * VSW) * rgb[0]
            + (.587f * col.z + .413f * VSU + .035f * VSW) * rgb[1]
            + (.114f * col.z - .114f * VSU + .292f * VSW) * rgb[2];
        c.b = (.299f * col.z - .3f * VSU + 1.25f * VSW) * rgb[0]
            + (.587f * col.z - .588f * VSU - 1.05f * VSW) * rgb[1]
            + (.114f * col.z + .886f * VSU - .203f * VSW) * rgb[2];
        // Alpha is carried over unchanged; only the RGB channels are transformed.
        c.a = color.a;

        return c;
    }

}
