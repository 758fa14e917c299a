/*
 * Fades a mesh by giving every vertex white with one shared alpha byte. Awake takes the mesh from
 * the MeshFilter and applies the starting alpha. AlphaFromTo starts an iTween value tween and sets
 * DoingAlpha, which makes SetAlpha ignore calls. The stored callback runs when the tween's
 * completion handler fires.
 */
using System;
using UnityEngine;

public class AlphaObject : MonoBehaviour 
{
	protected Mesh mesh;

	public MeshFilter meshfilter;	
	public byte alpha = 0;	
	
	/// <summary>
	/// While true, SetAlpha returns without effect. AlphaFromTo sets it and endedAlpha clears it.
	/// </summary>
	protected bool DoingAlpha = false;
	
	protected Action callback;
	
	void Awake()
	{
		mesh = this.meshfilter.mesh;
		UpdateAlpha();
	}
	
	public void SetAlpha(byte alpha)
	{
		if(DoingAlpha)
			return;
		
		this.alpha = alpha;
		
		UpdateAlpha();
	}
	
	public virtual void AlphaFromTo(byte aFrom,byte aTo,float time, Action callback)
	{	
		DoingAlpha = true;
		this.callback = callback;
		
		iTween.ValueTo(this.gameObject, iTween.Hash("from",aFrom,"to",aTo,"time",time,"easetype",iTween.EaseType.linear,"onupdate","updateAlpha","oncomplete","endedAlpha"));
    }
	
	
	protected void updateAlpha()
	{}
	
	/// <summary>
	/// Completion handler named in the tween hash. The lock is cleared before the callback runs, so
	/// the callback can call SetAlpha and have it apply.
	/// </summary>
	protected void endedAlpha()
	{
		DoingAlpha = false;
		callback();
        callback = null;
	}
	
	protected void TweenUpdate(byte v)
	{
		alpha = v; 
		UpdateAlpha();
	}
	 
	 
	/// <summary>
	/// Builds a new Color32 array sized to the vertex count on each call. Color.white converts to
	/// (255,255,255,255) and then only the alpha is replaced, so with alpha 128 each vertex becomes
	/// (255,255,255,128).
	/// </summary>
	protected void UpdateAlpha()
	{
		var colors = new Color32[mesh.vertexCount];
		
      	for (var i = 0; i < mesh.vertexCount; i++)
		{
			colors[i] = Color.white;
			colors[i].a = this.alpha;
      	}
		
      	mesh.colors32 = colors;
	}

}
