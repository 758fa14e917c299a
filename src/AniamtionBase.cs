/*
 * Base component for objects with an Animation. Each public method forwards to an overridable
 * virtual hook, and every hook is empty here, so subclasses override only the ones they need.
 * OnAnimationEnd also invokes the onAnimationEnded callback after its hook.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class AniamtionBase : MonoBehaviour
{
	public AniamtionBase () {}

	public virtual void OnStartAnimation () {}
	public virtual void OnStartAnimation (string animationName){}
    public virtual void OnStartAnimation(GameObject particle) { }
    public virtual void ExecuteParticle(GameObject particle) { }

    public virtual void OnEndAnimation() { }
    public virtual void OnEndAnimation(string animationName) { }
    public virtual void OnEndAnimation(GameObject particle) { }
   
    public virtual void DestroyAllParticles() { }

    /// <summary>
    /// Only OnAnimationEnd invokes this, after OnEndAnimation runs; the string and GameObject end
    /// variants do not.
    /// </summary>
    public System.Action onAnimationEnded;

    public void OnAnimationStart()
    {
        OnStartAnimation();
    }

    public void OnAnimationStartWithAnimation(string animationName)
    {
        OnStartAnimation(animationName);
    }

    public void OnAnimationStartWithParticle(GameObject particle)
    {
        OnStartAnimation(particle);
    }

    public void ExecuteAParticle(GameObject particle)
    {
        ExecuteParticle(particle);
    }


    public void OnAnimationEnd()
    {
        OnEndAnimation();
        if (this.onAnimationEnded != null)
            this.onAnimationEnded();
    }

    public void OnEndAnimationWithAnimation(string animationName)
    {
        OnEndAnimation(animationName);
    }

    public void OnEndAnimationWithParticle(GameObject particle)
    {
        OnEndAnimation(particle);
    }

   
    public void DestroyParticles()
    {
        DestroyAllParticles();
    }
}
