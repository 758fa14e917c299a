using DorviLor;

/**
 * Esta clase se diferencia en CalculateLimits(),
 * tiene otro manera de comprobar los limites.
 */
public class DynamicLimitScrolleablePanel : ScrollablePanel
{
    public override void CalculateLimits()
    {
        // Limits come from the scroll area's computed bounds measured against the collider's
        // bounds.
        CalculateLimits(scrollArea.CalculateBounds(true, true), collider.bounds);
    }
}
