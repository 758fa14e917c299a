/*
 * Drives a loading splash screen whose progress is held in a static value, so loading code can set
 * or add to it through the static methods without a reference to the screen instance. Incoming
 * values are clamped to the range 0 to 1 before they are stored. Every 40th Update call, the
 * screen redraws a "LOADING" label with a cycling number of dots and slides a black bar
 * horizontally in proportion to the stored progress.
 */
using UnityEngine;
using Common;
using DorviLor;


public sealed class NewSplashScreen : MonoBehaviour {
    /// <summary>
    /// Horizontal distance, in local units, that the bar travels between progress 0 and progress 1.
    /// </summary>
    private const float BLACK_BAR_ALL_MOVED = 356.0f;
	private static float progressRate = 0.1f;
	private int updateCounter;
    private int loadingDots = 1;

    public static void AddProgressRate( float rate )
    {
        SetProgressRate( progressRate + rate );
    }
	
	public static void SetProgressRate( float rate )
	{
		if ( rate < 0 )
		{
			rate = 0f;
		}
        if (rate > 1)
        {
            rate = 1f;
        }
		progressRate = rate;
	}

	public void Update()
	{
		// The counter starts at 0, so the first redraw happens on the 41st call. After each redraw
		// the counter is reset to 0 and then incremented below, so later redraws come every 40
		// calls.
		if ( updateCounter == 40 )
		{
			LabelComponent loadingLabel = RalvoNo.AbstractComponent.Find<LabelComponent>("back/loadingLabel", gameObject);
			tk2dSlicedSprite blackBar			= RalvoNo.AbstractComponent.Find<tk2dSlicedSprite>("back/blackBar", gameObject);
			
			updateCounter = 0;
			
            loadingDots++;
            // The dot count cycles 1, 2, 3, 1, and so on. Because it starts at 1 and is
            // incremented before drawing, the first redraw shows two dots.
            if ( loadingDots == 4 )
            {
                loadingDots = 1;
            }

            string text = "LOADING";
            for( int i = 0; i < loadingDots; ++i )
            {
                text += ".";
            }
            loadingLabel.Text = text;
            Vector3 pos = blackBar.transform.localPosition;
            // Progress 0 puts the bar at x = -187 and progress 1 puts it at 169. For example,
            // progress 0.5 gives 356 × 0.5 − 187 = −9.
            pos.x = (BLACK_BAR_ALL_MOVED * progressRate) + -187.0f;
            blackBar.transform.localPosition = pos;
		}
		
		updateCounter++;
	}
}
