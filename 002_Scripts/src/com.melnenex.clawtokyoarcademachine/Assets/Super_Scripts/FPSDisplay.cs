using UnityEngine;

/// <summary>
/// Shows a moving average of up to 10 one-second FPS samples, tinted from red to green. The lowest
/// and highest tracked values are averages, not single samples.
/// </summary>
[RequireComponent(typeof(TextMesh))]
public class FPSDisplay : MonoBehaviour
{
    public TextMesh m_fps_text_mesh;
    private const float RECALCULATE_INTERVAL = 1.0f;//how often in second, the moving average is recalculated
    private const float GOOD_FPS = 30.0f; //at this or above this FPS okay
    private const float BAD_FPS = 12.0f;//below or at this FPS red
    /// <summary>
    /// 1 / (30 - 12) = 1/18, so each FPS above 12 moves the color 1/18 of the way toward green.
    /// </summary>
    private const float FPS_COLOR_NORMALIZER = 1.0f / (GOOD_FPS - BAD_FPS); //linear normalizer of color values between BAD and GOOD FPS
    private const uint MAX_FPS_AVERAGES = 10; //how many different calculations are averaged together to get the value
    private float[] m_fps_checks; //this holds the values of all the FPS checks (for moving average calculation).

    enum DisplayMode
    {
        AverageFPS,
        LowestFPS,
        HighestFPS,
        SIZE
    }

    /// <summary>
    /// Starting at +infinity lets the first average become the lowest.
    /// </summary>
    private float m_lowest_fps = float.PositiveInfinity;
    private float m_highest_fps;
    private float m_average_fps;
    private readonly string[] m_display_mode_prefixes = new string[] { " AVG", " LOW", "HIGH" };
    private DisplayMode m_current_display_mode;
    private uint m_current_fps_average_index;
    private float m_time_accumulator;//this sums up all the Time.deltatimes. SO it keeps track of how much time has passed.
    private uint m_frame_counter;//this sums up all the +1's each frame there is.
    public void Start()
    {
        m_fps_checks = new float[MAX_FPS_AVERAGES];
        m_fps_text_mesh = gameObject.GetComponent<TextMesh>();
        if (!m_fps_text_mesh) { Debug.LogWarning("No TextMesh on the FPSDisplay object!"); }
    }

    public void Update()
    {
        m_time_accumulator += Time.deltaTime; //If interval is 1 second, then once this is greater than 1, then 1 second has passed.
        ++m_frame_counter;//this keeps track of how many frames have passed since it was last reset to 0.

        //see if Interval of time has passed..
        if (m_time_accumulator >= RECALCULATE_INTERVAL)
        {
            // Example: 62 frames over 1.02 s gives about 60.8 FPS.
            float calculatedFPS = m_frame_counter / m_time_accumulator;

            //reset the time accumulator and the frame counter...
            m_time_accumulator = 0;
            m_frame_counter = 0;

            //store the calculated value and add a sample to the averaging...
            m_fps_checks[m_current_fps_average_index] = calculatedFPS;
            // The ring buffer wraps after 10 samples and overwrites the oldest one.
            if (++m_current_fps_average_index >= MAX_FPS_AVERAGES) { m_current_fps_average_index = 0; }

            //average the total from all the calculations with some sanity check..
            float total = 0.0f;
            uint num = 0;
            for (uint i = 0; i < m_fps_checks.Length; ++i)
            {
                // Unfilled slots are zero and are skipped, so the first averages cover only the
                // samples taken so far.
                if (m_fps_checks[i] > 0.0f)
                {
                    total += m_fps_checks[i];
                    ++num;
                }
            }

            //show the total on screen...
            if (num > 0)
            {
                m_average_fps = total / num;
                if (m_average_fps < m_lowest_fps) { m_lowest_fps = m_average_fps; }
                if (m_average_fps > m_highest_fps) { m_highest_fps = m_average_fps; }
            }

            if (m_fps_text_mesh)
            {
                // Clamping keeps SIZE from indexing past the three prefixes.
                int index = Mathf.Min((int)m_current_display_mode, (int)DisplayMode.HighestFPS);
                string prefix = m_display_mode_prefixes[index];
                float value = 0;
                switch (m_current_display_mode)
                {
                    case DisplayMode.AverageFPS: value = m_average_fps; break;
                    case DisplayMode.LowestFPS: value = m_lowest_fps; break;
                    case DisplayMode.HighestFPS: value = m_highest_fps; break;
                }
                m_fps_text_mesh.text = prefix + " FPS: " + value.ToString("00.00");

                // Example: 21 FPS gives (21 - 12) / 18 = 0.5, which is yellow. 30 or more is green
                // and 12 or less is red.
                float color_value = Mathf.Min(Mathf.Max(value - BAD_FPS, 0.0f) * FPS_COLOR_NORMALIZER, 1.0f);//this normalizes the color values.
                m_fps_text_mesh.GetComponent<Renderer>().material.color = new Color(1.0f - color_value, color_value, 0.0f);
            }
        }
    }

    public void reset()
    {
        m_lowest_fps = float.PositiveInfinity;
        m_highest_fps = 0f;
        m_average_fps = 0f;
        m_time_accumulator = 0f;
        m_frame_counter = 0;
        m_current_fps_average_index = 0;

        // Clearing the samples restarts the average from empty.
        for (uint i = 0; i < m_fps_checks.Length; ++i)
        {
            m_fps_checks[i] = 0f;
        }
    }

    public void cycle_display_mode()
    {
        // This wraps through the three display modes.
        m_current_display_mode = (DisplayMode)(((int)m_current_display_mode + 1) % (int)DisplayMode.SIZE);
    }
}
