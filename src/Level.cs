/*
 * Game level record whose Id is a decimal number. Next and Previous find neighbours by adding or
 * subtracting one and looking that id up in the level model.
 */
using System;
using Net;

public class Level : AbstractGameData {
	public Level(ObjectVar other) : base(other) { }

	public int RequiredXP {
		get { return getNotNullInteger("rx"); }
	}
	
	public int MaxEnergyReward {
		get { return getNotNullInteger("mer"); }
	}
	
	public Level Next {
		get {
			// Example: Id "7" looks up "8". A non-numeric Id makes Int32.Parse throw, and a null
			// lookup result throws with this level's text.
			String nextLevelId = String.Empty + (Int32.Parse(Id) + 1);
			Level nextLevel = ModelLocator.instance.Levels.Get(nextLevelId);
			if (nextLevel == null) {
				throw new Exception("Could not find next Level after [" + this + "]");
			}
			return nextLevel;
		}
	}

	public Level Previous {
		get {
			String previousLevelId = String.Empty + (Int32.Parse(Id) - 1);
			Level previousLevel = ModelLocator.instance.Levels.Get(previousLevelId);
			if (previousLevel == null) {
				throw new Exception("Could not find Previous Level before [" + this + "]");
			}
			return previousLevel;
		}
	}

	public override void AddNewInstanceToModel() {
		ModelLocator.instance.Levels.Add(this);
	}
}
