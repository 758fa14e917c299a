/*
 * Exposes a potion's data from an ObjectVar as typed properties: its localized name and
 * description, the target, attribute and amount it changes, how many rounds it lasts, and its
 * state and image. Each getter reads the underlying field when called. AddNewInstanceToModel puts
 * the potion into the Potions container, where rewards look it up by Id.
 */
using Net;
using System.Xml.Serialization;

public class Potion : AbstractGameData {
	
	public Potion (Net.ObjectVar other) : base (other)
	{

	}
	public string Name {
		get {
			return Locale ("na");
		}
	}
	
	public string Description {
		get {
			return Locale ("de");
		}
	}
	
	public string AffectedTarget {
		get {
			return this.getString ("at");
		}
	}
	
	public string AffectedAttribute {
		get {
			return this.getString ("aa");
		}
	}
	
	public int AffectedValue {
		get {
			return this.getNotNullInteger ("av");
		}
	}
	
	public int DurationInRounds {
		get {
			return this.getNotNullInteger ("dir");
		}
	}
	
	
	public string State {
		get {
			return this.getString ("st");
		}
	}
	
	public string Image {
		get {
			return this.getString ("img");
		}
	}
	
	
	/// <summary>
	/// A missing "aet" value counts as false; otherwise the stored boolean is returned.
	/// </summary>
	public bool ApplyEachTurn {
		get {
			return !this.getBoolean ("aet").HasValue ? false : ((bool)this.getBoolean ("aet"));
		}
	}
	
	
	/// <summary>
	/// A new ArticleFeatureState is built from "newf" and "newu" on every read, so the answer
	/// follows the current field values.
	/// </summary>
	public bool IsNew {
		get {
			return stateNew.hasFeature ();
		}
		
	}
	
	private ArticleFeatureState stateNew {
		get {
			return new ArticleFeatureState (this.getString ("newf"), this.getString ("newu"));
		}
		
	}
	
	public override void AddNewInstanceToModel ()
	{
		ModelLocator.instance.Potions.Add(this);
	}
}
