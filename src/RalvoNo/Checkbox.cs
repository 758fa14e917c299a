/*
 * Button that flips a checked flag on tap, shows the tick object while checked and reports changes
 * through checkedChange.
 */
using UnityEngine;
using DorviLor;
using System;

namespace RalvoNo {
	
    /**
    * ZGUI Checkbox State
    */
    public class Checkbox : Button {
		
        /**
        * @property
        */
        private bool _isChecked;
        
        /**
        * @event
        */
        public Action<bool> checkedChange;
		
        /**
        * @property
        */
        public GameObject tick;
        
        /**
        * @constructor
        */
        public Checkbox() {}
        /**
        * return the checked state of the checkbox
        */
        public bool isChecked
        {
            get
            {
				return this._isChecked;
			}
			set
			{
				// Setting the value it already holds raises no event.
				if(value == this._isChecked)
					return;
				// UpdateVisual also stores the value, so the callback below receives the new
				// state.
				this.UpdateVisual(value);
				if(this.checkedChange != null)
					this.checkedChange(this._isChecked);
			}
		}
        
        protected override void Awake() {
			_isChecked = false;
			// tick must be assigned before Awake runs.
			tick.SetActive(_isChecked);
            base.Awake();
        }
        
        protected override void RunTap(Vector2 position, Camera rayCamera) {
            // This runs only after any click animation ends, so the toggle and its event follow
            // the animation.
            this.isChecked = !this.isChecked;
            
            base.RunTap(position, rayCamera);
        }
        
        /// <summary>
        /// Changes the state and the tick without raising checkedChange.
        /// </summary>
        public void UpdateVisual(bool __isChecked) {
			_isChecked = __isChecked;
            tick.SetActive(_isChecked);
        }
    }
}
