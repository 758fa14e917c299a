/*
 * Base for user list entries with a photo. ShowPhoto shows the default picture and hides the photo
 * while a small Facebook picture loads. PicLoaded applies the picture only if it matches the
 * latest requested id.
 */
using System;
using DorviLor;
using UnityEngine;

public abstract class UserListTile<StateData> : ScreenBase<StateData>
{
	public MeshRenderer photo;

	public tk2dBaseSprite defaultPic;
	private string _facebookId;
	
    protected UserListTile() : base() { }

    protected string GetLastTurnText(TimeSpan lastAccess)
    {
		return TurnTimeMaker.GetTimeText(lastAccess);
	}
	
	protected void ShowPhoto(string facebookId)
	{
		defaultPic.gameObject.SetActive(true);

		_facebookId = facebookId;
		photo.enabled = false;

		if (_facebookId != null)
			ModelLocator.instance.facebookPicsSmall.GetPic(_facebookId, PicLoaded);
	}

	private void PicLoaded(string facebookId, Texture2D pic)
	{
		// Replies for an older id, null pictures and destroyed renderers are ignored, so the
		// default picture stays.
		if (photo != null && facebookId == _facebookId && pic != null)
		{
			photo.enabled = true;
			photo.material.mainTexture = pic;

			defaultPic.gameObject.SetActive(false);
		}
	}
}
