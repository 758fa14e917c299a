using System;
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
    // Parsed with the current culture, so decimal separator must match it; a missing value throws.
    get { return Single.Parse(this.getString("dr")); }
  }

  public override void AddNewInstanceToModel()
  {
    ModelLocator.instance.ElementsRelations.Add(this);
  }
}
