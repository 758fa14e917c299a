/*
 * Extends the message screen with a loading-tips section. The section is created in Initialize,
 * opened together with the screen in Opening, and destroyed in Dispose before the base cleanup
 * runs.
 */
using DorviLor;

public class FakeLoadingScreen : MessageScreen
{
    private SectionDefinition _loader;

    public override void Initialize()
    {
        base.Initialize();
        _loader = ModelLocator.instance.CreateSection(gameObject, "LoadingTips", "Prefabs/SinglePlayer/Loading/LoaderTips");
    }

    protected override void Opening()
    {
        base.Opening();
        _loader.Section.Open();
    }

    public override void Dispose()
    {
        _loader.TryDestroyPrefab();
        _loader = null;

        base.Dispose();
    }
}
