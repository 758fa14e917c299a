/*
 * Puts one text on every mesh of a floating label, places it under a parent at a world position,
 * and pauses or resumes its iTween motion.
 */
using UnityEngine;


public class DamageTextAnim : MonoBehaviour
{
    public tk2dTextMesh[] textMesh;

    public void Create(string text, Transform parent, Vector3 position)
    {
        foreach (var mesh in textMesh)
        {
            mesh.text = text;
            mesh.Commit();
        }

        transform.parent = parent;
        transform.position = position;
    }

    public void Pause()
    {
        iTween.Pause(gameObject);
    }

    public void Unpause()
    {
        iTween.Resume(gameObject);
    }
}
