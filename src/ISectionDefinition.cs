/// <summary>
/// Describes a section by id and loader options, and creates, clones or destroys its prefab.
/// </summary>
public interface ISectionDefinition{
	string Id {get;}
	string LoaderId {get;}
	bool ShouldShowLoader {get;}
	bool ClosePreviousSections {get;}
	ISection Section {get;}
	ISectionDefinition CloneAndClean();
	ISection TryCreatePrefab();
	void TryDestroyPrefab();
}
