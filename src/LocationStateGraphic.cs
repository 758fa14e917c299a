/*
 * Holds Inspector-set data for a location marker: sprites for each look, padlock and shield
 * sprites, the won-label text mesh, animation names and the location id; it has no behaviour of
 * its own.
 */
using UnityEngine;

public class LocationStateGraphic : MonoBehaviour {

    public tk2dSprite alphaspriteUnlocked;
    public tk2dSprite alphaspriteLocked;
    public tk2dSprite alphaspriteWon;

	public tk2dSprite shield;
	public tk2dSprite splock;
    public tk2dSprite splockopen;

    public tk2dTextMesh WonLocationTextMesh;

    public LocationGraphicState state;

    public string locationId = string.Empty;

    public string WONANIMATION = "Won";
	public string UNLOCKANIMATION = "desbloqueo";

    public string WonLocationText = "1-1";
}
