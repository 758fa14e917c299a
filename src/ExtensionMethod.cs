/*
 * Static extension helpers: cryptographically random shuffling and picking for lists, linear
 * search over untyped arrays, bounds overlap and hierarchy bounds for GameObjects, renderer
 * hiding, camera lookup and material alpha.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Security.Cryptography;
using Commons;

public static class ExtensionMethod
{
	/// <summary>
	/// Shuffle using PRNG
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)
	{  
	    // Fisher–Yates shuffle drawing four random bytes per step.
	    var provider = new RNGCryptoServiceProvider();
	    var n = list.Count;  
	    while (n > 1)
	    {
	        byte[] box = new byte[4];
	        uint r;
	        // Rejection sampling: values at or above the largest multiple of n that fits in a uint
	        // are redrawn so r % n is uniform; for n = 10 the limit is 4294967290, so the top 6
	        // values are redrawn.
	        do { provider.GetBytes(box); r = BitConverter.ToUInt32(box, 0); }
	        while (!(r < (uint)n * (UInt32.MaxValue / (uint)n)));
	        // k is drawn from the not yet shuffled prefix [0, n), and its item is swapped into
	        // slot n-1 after n is decremented.
	        var k = (int)(r % (uint)n);
	        n--;
	        var value = list[k];
	        list[k] = list[n]; 
	        list[n] = value; 
	    }
	}

	/// <summary>
	/// Gets a random item from the list using PRNG
	/// </summary>
	/// <param name="list">List.</param>
	/// <typeparam name="T">List child type.</typeparam>
	public static T GetRandom<T>(this IList<T> list)
	{
		return list[RandomUtils.Instance.SecuredInt(list.Count)];
	}
	
	/// <summary>
	/// Checks if the value is inside the array 
	/// </summary>
    public static bool Contains(this Array array, System.Object obj)
    {
        foreach (System.Object val in array)
        {
            // Equals is called on the sought value, so obj must not be null; matching uses that
            // object's Equals.
            if (obj.Equals(val))
            {
                return true;
            }
        }
        return false;
    }
	
	
    public static bool CollideWithBounds(this Bounds bounds, Bounds target)
    {
        // target is a copy of the caller's struct; it is moved to this box's depth and shrunk by 1
        // in x and y, 0.5 on each side, before the corner tests.
        target.center = new Vector3(target.center.x, target.center.y, bounds.center.z);
        target.size = new Vector3(target.size.x - 1, target.size.y - 1, bounds.size.z);

        // True when either box contains the other's min or max corner.
        return bounds.Contains(target.min) || bounds.Contains(target.max) ||
            target.Contains(bounds.min) || target.Contains(bounds.max);
    }
	
    public static int IndexOf(this Array array, System.Object obj)
    {
        int index = 0;
        foreach (System.Object val in array)
        {
            if (obj.Equals(val))
            {
                return index;
            }
            index++;
        }
        // -1 when no element equals obj.
        return -1;
    }

    public static void SetAlpha(this Material material, float value)
    {
        // Keeps the current colour channels and replaces only alpha.
        material.color = new Color(material.color.r, material.color.g, material.color.b, value);
    }

    public static void Hide(this GameObject go, bool value)
    {
        // Objects without a renderer are left untouched.
        if (go.renderer != null)
            go.renderer.enabled = !value;
    }

    /// <summary>
    /// Children are processed before the object itself.
    /// </summary>
    public static void HideRecursively(this GameObject go, bool value)
    {
        for (int i = 0; i < go.transform.childCount; i++)
        {
            // Each child hides itself and its own descendants.
            go.transform.GetChild(i).gameObject.HideRecursively(value);
        }
        go.Hide(value);
    }

    public static Camera GetCameraByName(this Camera camera, string name)
    {
        // Searches the scene's enabled cameras and returns the first with the given name, or null.
        foreach (Camera cam in Camera.allCameras)
        {
            if (cam.name == name)
            {
                return cam;
            }
        }

        return null;
    }

    public static void EnableCameras(this Camera camera, List<Camera> cameras, bool value)
    {
        foreach (Camera cam in cameras)
        {
            // Null entries in the list are skipped.
            if (cam != null)
            {
                cam.enabled = value;
            }
        }
    }

    public static Vector2 ToVector2(this Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }

    /// <summary>
    /// Calculates the bounds of a single object 
    /// </summary>
    public static Bounds CalculateBounds(this GameObject obj)
    {
        return CalculateBounds(obj, true);
    }
    /// <summary>
    /// Calculates the bounds of an object 
    /// </summary>
    public static Bounds CalculateBounds(this GameObject obj, bool recursive)
    {
        return CalculateBounds(obj, recursive, false);
    }
    /// <summary>
    /// Calculates the bounds of an object 
    /// </summary>
    public static Bounds CalculateBounds(this GameObject obj, bool recursive, bool ignoreDeactivated)
    {
        // The root's z is passed down so every bounds centre is shifted by the same amount, giving
        // depths relative to the root.
        return CalculateBounds(obj, obj.transform.position.z, recursive, ignoreDeactivated);
    }

    private static Bounds CalculateBounds(GameObject obj, float objZ, bool recursive, bool ignoreDeactivated)
    {
        // An object without a renderer contributes a zero-size box at its position, so it still
        // widens the result.
        Bounds bounds = obj.renderer != null ? obj.renderer.bounds : new Bounds(obj.transform.position, Vector3.zero);
        bounds.center = new Vector3(bounds.center.x, bounds.center.y, bounds.center.z - objZ);
        int index = -1;
        while (++index < obj.transform.childCount)
        {
            Transform child = obj.transform.GetChild(index);
            // With ignoreDeactivated, children whose own active flag is off are skipped along with
            // their descendants.
            if (!ignoreDeactivated || child.gameObject.activeSelf)
            {
                // In the non-recursive case direct children add their raw renderer bounds, without
                // the z shift applied to the root.
                bounds.Encapsulate(recursive ? CalculateBounds(child.gameObject, objZ, recursive, ignoreDeactivated) : child.renderer != null ? child.renderer.bounds : new Bounds(child.transform.position, Vector3.zero));
            }
        }
        return bounds;
    }
}
