/*
 * Shows the sacrificed cards being consumed. Fill tints and pictures one placeholder per card,
 * Play starts effects on the visible ones, and a chain of timers then hides them, plays the
 * upgrade effect and finally raises onAnimationEnded. CardEvolvingAnimation sets onAnimationEnded,
 * calls Fill while opening and calls Play later.
 */
using System;

using UnityEngine;
using IxvoDex.Commons;


public class EvolvingCardsDisplayer : MonoBehaviour
{
	private ModelLocator loc
	{
		get { return ModelLocator.instance; }
	}

	// Efecto al comenzar animacion de sacrificio
	public GameObject sacrificeFX;
	//Efecto al finalizar la animcacion de sacrificio
	public GameObject upgrateFX;
	
	// Placeholder base
	public Animation basePlaceHolderAnim;
	
	// Placeholders
	public GameObject[] placeHolders;
	public GameObject[] placeHoldersFXs;
	
	public GameObject placeHolderUpgrateFX;
	
	public float inTime = 2;
	public float outTime = 2;
	public float upgrateDelayTime = .2f;
	
	public Action onAnimationEnded;
	
	public Color sacrificesColor = Color.white;
	
	private bool _wasLevelUp;
	public bool WasLevelUp
	{
		set { _wasLevelUp = value; }
	}

	/// <summary>
	/// Example: three cards and five placeholders fill indices 0 to 2 and hide 3 and 4, and Play
	/// later skips the hidden ones.
	/// </summary>
	public void Fill(UserCard[] datas)
	{
		for (int n = 0; n < placeHolders.Length; n++)
		{
			GameObject placeHolder = placeHolders[n];
			if (n < datas.Length)
			{
				SetVertexColor(placeHolder.GetComponent<MeshFilter>().mesh, sacrificesColor);
				loc.ChangePicture(placeHolder, CardDetailTile.GetCharacterImageName(datas[n]), "UI/Details");
			}
			else
			{
				placeHolder.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Writes one Color32 per vertex, converted from color, replacing the mesh's vertex colors.
	/// </summary>
	private void SetVertexColor(Mesh mesh, Color color)
	{
		Color32[] colors = new Color32[mesh.vertices.Length];
		for (int i = 0; i < colors.Length; i++)
		{
			colors[i] = color;
		}
		mesh.colors32 = colors;
	}

	public void Play()
	{
		for (int n = 0; n < placeHoldersFXs.Length; n++)
		{
			if (n < placeHolders.Length && placeHolders[n].activeSelf)
			{
				CreateFX(sacrificeFX, placeHoldersFXs[n]);
			}
		}
		// After inTime seconds, DoOutAnim hides the placeholders.
		loc.timersManager.Wait(TimeSpan.FromSeconds(inTime), DoOutAnim);
	}

	/// <summary>
	/// Parents a new instance of fx to the placeholder, at its origin with unit scale.
	/// </summary>
	void CreateFX(GameObject fx, GameObject placeHolder)
	{
		GameObject obj = Instantiate(fx) as GameObject;
		obj.transform.parent = placeHolder.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
	}
	
	/// <summary>
	/// Both timers start here. With the defaults, the upgrade effect appears 0.2 s and the end
	/// callback fires 2 s after the placeholders hide, which is 4 s after Play.
	/// </summary>
	void DoOutAnim()
	{
		foreach(GameObject obj in placeHolders)
		{
			obj.SetActive(false);
		}
		
		loc.timersManager.Wait(TimeSpan.FromSeconds(upgrateDelayTime), CreateUpgrateFX);
		loc.timersManager.Wait(TimeSpan.FromSeconds(outTime), AnimationEnded);
	}

	public void SetActivePlaceHolders(bool value)
	{
		foreach (GameObject placeHolder in placeHolders)
			placeHolder.SetActive(value);
	}
	
	void CreateUpgrateFX ()
	{
		CreateFX(upgrateFX, placeHolderUpgrateFX);
		basePlaceHolderAnim.Play();
	}
	
	/// <summary>
	/// Does nothing when no listener is set.
	/// </summary>
	void AnimationEnded()
	{
		if(this.onAnimationEnded != null)
			onAnimationEnded();
	}
}
