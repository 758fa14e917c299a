/*
 * Holds the settings AssetBundleComponent applies: a bundle path, main and alpha image ids, and a
 * width and height limited to power-of-two sizes whose values equal their pixel counts.
 */
using RalvoNo;

public class AssetBundleComponentData : AbstractComponentData
{
    public enum PowerOf2Size
    {
        _32 = 32,
        _64 = 64,
        _128 = 128,
        _256 = 256,
        _512 = 512,
        _1024 = 1024,
        _2048 = 2048
    }

    public string Path = string.Empty;
    public string ImageId = "abMarker";
    public string ImageIdAlpha = "abMarkera";
    public PowerOf2Size Width = PowerOf2Size._128;
    public PowerOf2Size Height = PowerOf2Size._128;
}
