using System;
using System.Globalization;
using Net;

public class ElementsRelation : AbstractGameData
{
  public ElementsRelation(ObjectVar other) : base(other) { }

  public string SourceElement
  {
    get { return this.getString("se"); }
  }

  public string TargetElement
  {
    get { return this.getString("te"); }
  }

  public float DamageRatio
  {
    // Parsed with the invariant culture, so a dot decimal separator is expected; a missing value throws.
    get { return Single.Parse(this.getString("dr"), CultureInfo.InvariantCulture); }
  }

  public override void AddNewInstanceToModel()
  {
    ModelLocator.instance.ElementsRelations.Add(this);
  }
}
