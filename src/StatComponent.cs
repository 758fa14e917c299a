/*
 * Shows a card stat as a name, a value and a maximum in three labels. SetStatComponent fills Data,
 * localizing the name for Attack and HP, and then ApplyProperties writes the labels.
 * SaveObjectsReferences must run first.
 */
using RalvoNo;
using UnityEngine;

public class StatComponent :
	AbstractComponentFromPrefab <StatComponentData>
{
	private LabelComponent _labelStatName;
	private LabelComponent _labelStatNumber;
	private LabelComponent _labelMaxNumber;

	public override string PrefabPath {
		get {
			return "Prefabs/Components/StatComponent";
		}
	}

	public void SetStatComponent (CardStat attribute, int statNumber, int maxStatNumber)
	{
		Data.StatName = GetAttibuteName (attribute);
		Data.Stat = statNumber;
		Data.MaxStat = maxStatNumber;

		ApplyProperties ();
	}

	/// <summary>
	/// Only Attack and HP have names; any other CardStat returns an empty string, which leaves the
	/// name label blank.
	/// </summary>
	private string GetAttibuteName (CardStat attribute)
	{
		switch (attribute) {
		case CardStat.Attack:
			return ModelLocator.instance.localizationManager.GetText ("CardAttribute", "NameAtt");
		case CardStat.HP:
			return ModelLocator.instance.localizationManager.GetText ("CardAttribute", "NameHP");
		}
		return string.Empty;
	}

	public override void ApplyProperties ()
	{
		_labelStatName.Text = Data.StatName;
		_labelStatNumber.Text = Data.Stat.ToString ();
		_labelMaxNumber.Text = Data.MaxStat.ToString ();
	}

	/// <summary>
	/// Only the current-value label is recoloured; the name and maximum keep their colours.
	/// </summary>
	public void ChangeStatColor (Color color)
	{
		_labelStatNumber.SetColor (color);
	}

	public override void ShowInEditor ()
	{
	}

	public override void SaveObjectsReferences ()
	{
		_labelStatNumber = Find <LabelComponent> ("LabelStatNumber");
		_labelMaxNumber = Find <LabelComponent> ("LabelMaxNumber");
		_labelStatName = Find <LabelComponent> ("LabelStatName");
	}
}
