/*
 * Checkbox built on the button: each tap flips isChecked, and the tick object is shown only while
 * checked. The flip runs after any clicked animation ends.
 */
using System;

using UnityEngine;

namespace DorviLor
{
	/// <summary>
	/// UI Checkbox class inherited from UIButton
	/// </summary>
	public class Checkbox : Button
	{
		public GameObject tick;
		private bool _isChecked;
        public Action<bool> checkedChange;
		
		public bool isChecked
		{
			get{return _isChecked;}
			set
			{
				// Setting the current value does nothing, so checkedChange fires only on real
				// changes. UpdateVisual alone changes the state without raising it.
				if(value == _isChecked)
				{
					return;
				}
				
				UpdateVisual(value);
                
                if(checkedChange != null)
                {
                    checkedChange(_isChecked);
                }
			}
		}
		
		protected override void Awake()
		{
			_isChecked = false;
			tick.SetActive(_isChecked);
			
			base.Awake();
		}
		
		protected override void RunTap (Vector2 position, Camera rayCamera)
		{
			isChecked = !isChecked;
			base.RunTap (position, rayCamera);
		}
		
		public void UpdateVisual(bool isChecked)
		{
			_isChecked = isChecked;
			tick.SetActive(_isChecked);
		}
	}
}
