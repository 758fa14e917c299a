/*
 * Inbox message whose title and body are either final text or localization keys, depending on the
 * "fvot" flag.
 */
using System;
using Commons;
using Net;
using DorviLor;

public class InboxMessage : AbstractGameData {
	public InboxMessage(ObjectVar ov) : base(ov) { }

	/// <summary>
	/// Built from the reward's text in upper case followed by " X ".
	/// </summary>
	private string Title {
		get {
			Reward reward = this.Reward;
			if (reward != null) {
				return reward.StringRepresentation.ToUpper() + " X ";
			}
			else {
				return getString("ti");
			}
		}
	}
	
	public string PrintableTitle {
		get {
			if (IsFinalVersionOfText) {
				return this.Title; 
			}
			
			// The title is used as a localization key. A result containing "TextNotFound" means
			// there is no entry, so the raw title is shown instead.
			LocalizationManager lm = ModelLocator.instance.localizationManager;
			string aTitle = lm.GetText(this.Title);
			if (aTitle.Contains("TextNotFound")) {
				return this.Title;
			} else {
				return aTitle;
			}
		}
	}

	private string Message {
		get {
			return getString("mg");
		}
	}
	
	public string PrintableMessage {
		get {
			if (IsFinalVersionOfText) {
				return this.Message; 
			}
			
			LocalizationManager lm = ModelLocator.instance.localizationManager;
			string aMessage = lm.GetText(this.Message);
			if (aMessage.Contains ("TextNotFound")) {
				return this.Message;
			} else {
				return aMessage;
			}
		}
	}
	
	public Reward Reward {
		get {
			// Reads "reward" first and falls back to "rw" when that key is absent.
			string aReward = getString("reward");
			if (aReward == null) {
				aReward = getString("rw");
			}
			return new Reward(aReward);
		}
	}

	public bool IsFinalVersionOfText {
		get {
			// A missing flag counts as false, so texts are localized by default.
			return getBooleanNullIsFalse("fvot");
		}
	}
	
	public override void AddNewInstanceToModel() { }
}
