/*
 * Extends AniamtionBase to play a named clip, spawn particle prefabs and track them, and forward
 * calls to the tutorial manager and a region state. ExecuteParticle instantiates a copy at
 * particlePosition, starts the first ParticleSystem found on the copy or its children, and records
 * that system's GameObject. DestroyAllParticles destroys every recorded object and then empties
 * the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationEventListener : AniamtionBase
{
    public RegionState region;
    public WorldMapScreen wScreen;
    public int regionId;

    public  Transform  particlePosition;
    public  GameObject parentTransform;
    public  GameObject objectToHide;

    /// <summary>
    /// Holds the GameObject of each started ParticleSystem; when the system sits on a child of the
    /// copy, only that child is recorded.
    /// </summary>
    private  List<GameObject> allParticles = new List<GameObject>();

    public void CallTutorialEven(string eventName)
    {
        ModelLocator.instance.tutorialManager.ListenEvent(eventName);
    }
    
    /// <summary>
    /// Plays the clip named animationName, looked up on this object's Animation; an unknown name
    /// only logs an error.
    /// </summary>
    public override void OnEndAnimation(string animationName)
    {
        Animation anim = gameObject.GetComponent<Animation>();

        AnimationClip clip = anim.GetClip(animationName);

        if (clip != null)
        {
            this.animation.Play(clip.name);
        }
        else
        {
            Debug.LogError("EL OBJETO NO CONTIENE LA ANIMACION ["+ animationName +"]. Verificar que sea el objeto a animar y que tenga la animacion en la lista de Animations");
        }
    }

    public override void ExecuteParticle(GameObject particle)
    {
        if (particle != null)
        {
            if (particlePosition == null)
            {
                Debug.LogError("La posicion de la particula no fue seteada. Asignar una");
                // After logging, falls back to this object's transform and keeps it for later
                // calls.
                particlePosition = transform;
            }
            
            //Instantiate obj
            GameObject tempParticle = ((GameObject)(Instantiate(particle, particlePosition.position, Quaternion.identity)));

            //Add the parent if is necesary
            if (parentTransform != null)
                tempParticle.transform.parent = parentTransform.transform;

            //Get the particle component
            //This can be in a child of the main object
            ParticleSystem pSystem = tempParticle.GetComponent<ParticleSystem>();

            if (pSystem != null)
            {
                pSystem.Play();

                allParticles.Add(pSystem.gameObject);
            }
            else
            {
                // Reached only when the root has no ParticleSystem, so the first match comes from
                // a child.
                ParticleSystem pSystem2 = tempParticle.GetComponentInChildren<ParticleSystem>();
                
                if (pSystem2 != null)
                {
                    pSystem2.Play();

                    allParticles.Add(pSystem2.gameObject);
                }
                else
                {
                    Debug.LogError("EL OBJETO [" + particle.name + "] QUE SE SETEO, NO TIENE UN COMPONENTE PARTICLESYSTEM");
                }
            }

            
        }
        else
        {
            Debug.LogError("LA PARTICULA NO ESTA SETEADA, PORFAVOR PONER EL OBJETO QUE CONTIENE LA PARTICULA");
        }
    }

    public override  void DestroyAllParticles()
    {
        for (int i = 0; i < allParticles.Count; i++)
        {
            // Destroy takes effect at the end of the frame, while the list is cleared at once.
            Destroy(allParticles[i].gameObject);
        }

        allParticles.Clear();
    }

    public  void CallRegionAnimation()
    {
        // With no region assigned, nothing happens.
        if (region == null) return;
        region.StartAnimatingColor();
    }

    public void HideObject()
    {
        // objectToHide must be assigned; this only deactivates it.
        objectToHide.SetActive(false);
    }

    public void GoToRegion()
    {
    }
}
