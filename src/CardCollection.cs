/*
 * A named card collection whose name and description come from localized fields; cards refer to
 * these by id through their "co" list.
 */
using IxvoDex.Net.P31RestKit;
using Net;

public class CardCollection : AbstractGameData
{
  public CardCollection(ObjectVar other) : base(other) { }

  public string Name
  {
    get { return this.Locale("na"); }
  }

  public string Description
  {
    get { return this.Locale("de"); }
  }

  #region IGameData Implementation
  public override void AddNewInstanceToModel()
  {
    ModelLocator.instance.CardCollections.Add(this);
  }
  #endregion
}
