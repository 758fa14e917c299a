/*
 * Lets PathPoint refer to its sprites through a path-specific Tk2dAlphaObject subclass.
 */
using UnityEngine;

public class PathAlphaObject : Tk2dAlphaObject {
}
