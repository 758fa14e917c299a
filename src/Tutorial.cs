/*
 * Describes one tutorial step read from an ObjectVar, with its group, type, metrics key, view,
 * event and config strings, and registers it in Tutorials.
 */
using System;
using Net;

public class Tutorial : AbstractGameData {
	
	public Tutorial (ObjectVar other) : base (other)
	{
		
	}

	public string Group {
		get {return this.getString("gr");}
		
	}
	
	public string Type {
		get {return this.getString("tp");}
	}
	
	/// <summary>
	/// Only steps of type "text" have text, read from the "Tutorials" sheet at Id.Group.Type, so Id
	/// "s1" and Group "intro" give "s1.intro.text"; other types return an empty string.
	/// </summary>
	public string Text {
		get {return "text".Equals(this.Type) ? ModelLocator.instance.localizationManager.GetText("Tutorials", this.Id+"."+this.Group+"."+this.Type) : string.Empty;}
	}
	
	public string KeyMetrics {
		get { return this.getString ("km"); }
	}
	
	public string ViewId {
		get { return this.getString ("vi"); }
	}
	
	public string Event {
		get { return this.getString ("ev"); }
	}
	
	public string Config {
		get { return this.getString ("cg"); }
	}
	
	public override void AddNewInstanceToModel ()
	{
		ModelLocator.instance.Tutorials.Add(this);
	}
}
