using UnityEngine;

/// <summary>
/// Esto es para que la pantalla no se gire para ningun lado cuando se gira la pantalla
/// </summary>
public class LookToFront : MonoBehaviour
{
    private void LateUpdate()
    {
        var rotation = transform.rotation;
        // Runs after other updates each frame. It zeroes the y component of the rotation
        // quaternion, not a Euler angle.
        rotation.y = 0;
        transform.rotation =rotation;
    }
}
