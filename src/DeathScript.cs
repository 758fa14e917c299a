/*
 * Plays a delayed death animation and effect. Awake loads a skin material, fetches a pooled
 * "Death" bone animation and keeps it hidden. StartTimer waits animDelay, then shows and plays the
 * animation with its sound, and reuses the same timer to start the back particles after a further
 * backDelay.
 */
using UnityEngine;
using System;
using SmoothMoves;
using Commons;

public class DeathScript : MonoBehaviour 
{
	public BoneAnimation boneAnim;
    public ParticleSystem back;
    public string skinName;
    public float backDelay;
    public float animDelay;
    public AudioClip deathFX;
    protected SimpleTimer _deadTimer;

    void Awake()
    {
        // The material is fetched by skinName from the bundle storage folder "Skins/Deaths" and
        // switched to the Custom/EtcAlpha shader.
        Material mat = ModelLocator.instance.bundlesManager.storage.GetObject<Material>(skinName, "Skins/Deaths");
        mat.shader = Shader.Find("Custom/EtcAlpha");
        boneAnim = CharacterModelsPool.GetBoneAnimation("Death", transform, mat);
        boneAnim.enabled = false;
        boneAnim.renderer.enabled = false;
        transform.localScale = Vector3.one;
    }
    
    public void ReleaseBone()
    {
        CharacterModelsPool.ReleaseBoneAnimation(boneAnim);
        boneAnim = null;
    }

    public void StartTimer(TimersManager timersManager)
    {
        _deadTimer = timersManager.CreateTimer(callAnim);
        _deadTimer.Start(TimeSpan.FromSeconds(animDelay));
    }

    void callAnim()
    {
        boneAnim.renderer.enabled = true;
        boneAnim.enabled = true;
		boneAnim.Play();
        ModelLocator.instance.audioManager.Play(deathFX);
        // The timer is retargeted to callBack and restarted, so back starts backDelay after the
        // animation begins.
        _deadTimer.onEnded = callBack;
        _deadTimer.Start(TimeSpan.FromSeconds(backDelay));
    }

    void callBack()
    {
        back.Play();
    }
}
