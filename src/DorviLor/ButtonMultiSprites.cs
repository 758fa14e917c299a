/*
 * Extends the button so that locking also swaps the sprites of extra images, not only the button's
 * own sprite. Awake stores each image's current sprite id as its normal id. Every locked-state
 * update then shows the lockedId while locked, or restores that stored id when unlocked.
 */
using System;

using UnityEngine;

namespace DorviLor
{
	public class ButtonMultiSprites : Button
	{
		[Serializable]		
		public class ButtonImage
		{
			public tk2dBaseSprite image;
			public string lockedId;

			public int normalId{get; set;}
			
			public ButtonImage(){}
			
			public ButtonImage( tk2dBaseSprite image, string lockedId)
			{
				this.image = image;
				this.lockedId = lockedId;
			}
		}
		
		public ButtonImage[] images;
		
		
		protected override void Awake ()
		{
			base.Awake ();
			
			UpdateNormalState();
		}
		
		public void UpdateNormalState()
		{
			foreach(ButtonImage buttonImage in images)
			{
				if (buttonImage.image != null)
				{
					buttonImage.normalId = buttonImage.image.spriteId;
				}
			}
			// needs to refresh when new skin is set
		}
		
		protected override void UpdateLockedState()
		{
			base.UpdateLockedState();
			
			foreach(ButtonImage buttonImage in images)
			{
				if (buttonImage.image != null)
				{
					// Images with no lockedId keep whatever sprite they already show, whether
					// locked or not.
					if(!String.IsNullOrEmpty(buttonImage.lockedId))
					{
						if (locked)
						{
							buttonImage.image.SetSprite(buttonImage.lockedId);
						}
						else
						{
							buttonImage.image.SetSprite(buttonImage.normalId);
						}
					}
				}
			}
		}
	}
}
