/*
 * Bare ScreenBase subclass with an empty state type and no-op Reset.
 */
using DorviLor;

public class OpportunityScreen : ScreenBase<OpportunityScreenState>
{
    #region Override

    public override void Reset()
    {
    }
    #endregion Override
}

public class OpportunityScreenState
{

}
