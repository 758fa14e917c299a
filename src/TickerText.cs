/*
 * Wraps a ticker message whose text is the localization entry "tickerText." plus its Id, and
 * registers itself in TickerTexts.
 */
using Net;
using Memory;

public class TickerText : AbstractGameData {
	
	public TickerText (ObjectVar objectVar) : base (objectVar)
	{
	}
	
	public string Text {
		get {return ModelLocator.instance.localizationManager.GetText("tickerText."+this.Id);}
	}
	
	public override void AddNewInstanceToModel ()
	{
		ModelLocator.instance.TickerTexts.Add(this);
	}
}
