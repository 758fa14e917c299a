using Net;

/// <summary>
/// Abstract game data.
/// </summary>
public abstract class AbstractGameData : WithIdObjectVar
{

	/// <summary>
	/// do not remove. refactor protected change to private, and notice use
	/// </summary>
	protected ModelLocator Model
	{
		get { return ModelLocator.instance; }
	}

	/// <summary>
	/// do not remove. refactor protected change to private, and notice use
	/// </summary>
	protected string Locale(string key)
	{
		// The stored field holds a localization key, which is translated here. It does not return
		// the raw field value.
		return Model.localizationManager.GetText(getString(key));
	}
	
	/// <summary>
	/// Adds to model.
	/// </summary>
	public abstract void AddNewInstanceToModel();

	protected AbstractGameData(ObjectVar other)
			: base(other)
	{
	}

	protected AbstractGameData()
		: base()
	{
	}

	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current <see cref="AbstractGameData"/>.
	/// </summary>
	/// <returns>A <see cref="System.String"/> that represents the current <see cref="AbstractGameData"/>.</returns>
	/// <filterpriority>2</filterpriority>
	public override string ToString()
	{
		return base.ToString();
	}

    #region TEMP METHOD
    private static bool _breakLine = false;
    #endregion
}
