using UnityEngine;

public class StatsScript : MonoBehaviour 
{
    /// <summary>
    /// Seconds between updates of the displayed rate. Lower values update it more often but make it
    /// noisier.
    /// </summary>
    public float updateInterval = 0.5f;
    public Rect position = new Rect(0, 0, 150, 30);

    float accum = 0; // FPS accumulated in updateInterval
    int frames = 0; // Frames drawn over the interval
    float timeleft; // Left time for current interval
    float fps;      // The actual frame rate that is rendered

    void Start() 
    {
        timeleft = updateInterval;
        fps = 0.0f;

		// Sets the frame rate target for the whole application, not only this overlay.
		Application.targetFrameRate = 60;

        Debug.Log("targetFrameRate=" + Application.targetFrameRate);
    }

    void OnGUI() 
    {
        // Update timeleft for current interval
        timeleft -= Time.deltaTime;

        // Calculate new fps
        accum += Time.timeScale / Time.deltaTime;
            ++frames;

        // A new style is made on every call because its text color changes with the rate.
        GUIStyle style = new GUIStyle(GUI.skin.box);

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            fps = accum / frames;
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }

        // Color coding
        if (fps < 15)
        {
            style.normal.textColor = Color.red;
        }
        else if (fps < 30)
        {
            style.normal.textColor = Color.yellow;
        }
        else
        {
            style.normal.textColor = Color.green;
        }

        // Display it
        string format = System.String.Format("{0:F2} FPS", fps);
        GUI.Box(position, format, style);
    }
}
