/*
 * Paged scroll typed for potion tiles and potion entries; adds nothing.
 */
using DorviLor;

public class PotionsDisplayerScroll : PageScrollable<PotionTile, PotionDisplayerInfo>
{}
