/*
 * Draws a pulsing, colour-cycling line downward from the claw while enabled, and pauses it around
 * claw switches. init must run first to fetch the LineRenderer and give it an additive material.
 * set_laser_enabled(true) then starts pulsate_laser, which registers for the claw-switch request,
 * rebuilds the line every frame and ends once the renderer is disabled. A switch request hides the
 * laser and arms a one-shot handler that turns it back on when the switch completes. Colours come
 * from sample_color_wheel_normalized, which maps 0..1 onto four red, yellow and green segments.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(LineRenderer))]
public class Laser : MonoBehaviour
{
    //Claw we already have a place holder in the scene.  Attach the claw and hook it up.
    [SerializeField] Transform m_claw_transform = null;
    LineRenderer m_line_renderer = null;
    const float LASER_PULSATE_DURATION = 0.6f;                          //This is the total time spent fading in and out
    const float LASER_PULSATE_DURATION_INVERSE = (1.0f / LASER_PULSATE_DURATION);   //Precalculate this value

    const float LASER_WIDTH_THIN = 0.023f;
    const float LASER_WIDTH_THICK = 0.0365f;
    const float LASER_WIDTH_END_POINT = 0.009f;

    const float NUM_COLOR_WHEEL_SEGMENTS = 4.0f;
    const float COLOR_WHEEL_SEGMENT_LENGTH = (1.0f / NUM_COLOR_WHEEL_SEGMENTS);
    const float LASER_START_POINT_ALPHA_MINIMUM = 0.27f;
    const float LASER_START_POINT_ALPHA_MINIMUM_COMPLEMENT = 1.0f - LASER_START_POINT_ALPHA_MINIMUM;

    /// <summary>
    /// Evaluates to 20 * (4 * 0.25) / 100 = 0.2, the fraction of the colour wheel by which the end
    /// point lags the start point.
    /// </summary>
    const float LASER_END_POINT_COLOR_PHASE_OFFSET = 20.0f * (NUM_COLOR_WHEEL_SEGMENTS * COLOR_WHEEL_SEGMENT_LENGTH) / 100.0f;
    /// <summary>
    /// Wheel fraction advanced per second, so one full colour cycle takes 1 / 0.05 = 20 seconds.
    /// </summary>
    const float COLOR_TRANSITION_SPEED = 0.05f;

    /// <summary>
    /// The start offset is used only when a PrizeClaw exists without a rope attachment point; the
    /// end point always sits 1.28 units below the source.
    /// </summary>
    readonly Vector3 LASER_START_POINT_OFFSET = new Vector3(0, -0.17f, 0);
    readonly Vector3 LASER_END_POINT_OFFSET = new Vector3(0, -1.28f, 0);

    Color m_laser_color_start_point = Color.red;
    Color m_laser_color_end_point = Color.red;
    
    float m_laser_width_start_point = LASER_WIDTH_THIN;

    bool m_laser_expanding = true;

    /// <summary>
    /// Null when no pulse is running; set_laser_enabled uses it to stop an older pulse before
    /// starting another.
    /// </summary>
    Coroutine m_pulsate_coroutine = null;

    public void init()
    {
        m_line_renderer = GetComponent<LineRenderer>();

        if (m_line_renderer != null)
        {
            m_line_renderer.material = new Material(Shader.Find("Particles/Additive"));
        }
        else
        {
            Debug.LogError("The line renderer was null on the laser powerup!");
        }

        if (m_claw_transform == null)
        {
            Debug.LogError("The claw transform is not hooked up to the laser powerup!");
        }
    }

    public void set_laser_enabled(bool is_enabled)
    {
        // Disabling only hides the line; the coroutine notices this at the end of its current
        // width sweep and then cleans up by itself.
        m_line_renderer.enabled = is_enabled;

        if (is_enabled)
        {
            // A stopped coroutine never reaches its own unregister call, so its claw-switch
            // handler is removed here before the new coroutine registers again.
            if (m_pulsate_coroutine != null)
            {
                StopCoroutine(m_pulsate_coroutine);
                m_pulsate_coroutine = null;

                PrizeClawManager prize_claw_manager = PrizeClawManager.get_instance();

                if (prize_claw_manager)
                {
                    prize_claw_manager.unregister_claw_event_handler(turn_off_laser_during_claw_switch, PrizeClawManager.ClawEventEnum.CLAW_SWITCH_REQUEST);
                }
            }

            m_pulsate_coroutine = StartCoroutine(pulsate_laser());
        }
    }    
    

    IEnumerator pulsate_laser()
    {
        //If the claw is switching different types of claws then it needs to turn off and be reset on that event.
        PrizeClawManager prize_claw_manager = PrizeClawManager.get_instance();

        if (prize_claw_manager)
        {
            prize_claw_manager.register_claw_event_handler(turn_off_laser_during_claw_switch, PrizeClawManager.ClawEventEnum.CLAW_SWITCH_REQUEST);
        }

        m_laser_color_start_point = Color.red;
        m_laser_color_end_point = Color.red;

        m_line_renderer.startColor = m_laser_color_start_point;
        m_line_renderer.endColor = m_laser_color_end_point;

        m_laser_width_start_point = LASER_WIDTH_THIN;
        m_line_renderer.startWidth = m_laser_width_start_point;
        m_line_renderer.endWidth = LASER_WIDTH_END_POINT;
        
        Transform laser_source_transform = m_claw_transform;
        Vector3 laser_start_point_offset = Vector3.zero;

        //In the case that the transform is the claw and there is a valid attachment point I set the laser to the attachment point on the claw.
        PrizeClaw prize_claw = m_claw_transform.GetComponentInChildren<PrizeClaw>();

        // Without a PrizeClaw the claw transform itself is the source, with no offset.
        if (prize_claw)
        {
            Transform rope_attachment_point = prize_claw.get_rope_attachment_point();

            if (rope_attachment_point != null)
            {
                laser_source_transform = rope_attachment_point;
            }
            else
            {                
                laser_start_point_offset = LASER_START_POINT_OFFSET;
            }
        }

        //Set the initial position for the laser.
        m_line_renderer.SetPosition(0, laser_source_transform.position + laser_start_point_offset);
        m_line_renderer.SetPosition(1, laser_source_transform.position + LASER_END_POINT_OFFSET);        

        // Width sweeps alternate thin to thick and back. Each sweep lasts about 0.6 seconds
        // because alpha grows by deltaTime / 0.6, so a thin-thick-thin cycle takes about 1.2
        // seconds.
        float initial_width = LASER_WIDTH_THIN;
        float target_width = LASER_WIDTH_THICK;

        float start_point_color_sample_alpha = 0.0f;        

        m_laser_expanding = true;

        //This is for pulsing the laser.
        while(m_line_renderer.enabled)
        {
            // The enabled check runs only between sweeps, so the coroutine can keep going for up
            // to one sweep after the line is disabled.
            float alpha = 0.0f;

            while(alpha < 1.0f)
            {
                m_laser_width_start_point = Mathf.SmoothStep(initial_width, target_width, alpha);
                
                m_line_renderer.startWidth = m_laser_width_start_point;
                m_line_renderer.endWidth = LASER_WIDTH_END_POINT;
                
                //The start point needs to be an alpha from 0 - 1 so that it bounces along the color wheel transition.
                start_point_color_sample_alpha += Time.deltaTime * COLOR_TRANSITION_SPEED;

                // Wraps the sample back into 0..1 so it loops around the wheel.
                if (start_point_color_sample_alpha > 1.0f)
                {
                    start_point_color_sample_alpha -= 1.0f;
                }

                float end_point_color_sample_alpha = start_point_color_sample_alpha - LASER_END_POINT_COLOR_PHASE_OFFSET;

                // Example: a start of 0.1 gives an end of -0.1, which wraps to (1 - 0.2) + 0.1 =
                // 0.9.
                if (end_point_color_sample_alpha < 0.0f)
                {
                    end_point_color_sample_alpha = (1.0f - LASER_END_POINT_COLOR_PHASE_OFFSET) + start_point_color_sample_alpha;
                }

                float transparency_theta = 0.0f;

                // While thickening, the start point begins opaque and fades; while thinning, it
                // goes from faint to opaque.
                if (m_laser_expanding)
                {
                    transparency_theta = 1.0f - alpha; 
                }
                else
                {
                    transparency_theta = alpha;
                }

                m_laser_color_end_point = sample_color_wheel_normalized(end_point_color_sample_alpha);
                m_laser_color_start_point = sample_color_wheel_normalized(start_point_color_sample_alpha);
                
                // Maps 0..1 onto 0.27..1: theta 0 gives 0.27 and theta 1 gives 0.73 + 0.27 = 1.
                // The end point keeps the wheel's full alpha.
                m_laser_color_start_point.a = (transparency_theta * LASER_START_POINT_ALPHA_MINIMUM_COMPLEMENT) + LASER_START_POINT_ALPHA_MINIMUM;                        
                
                m_line_renderer.startColor = m_laser_color_start_point;
                m_line_renderer.endColor = m_laser_color_end_point;

                // Positions are rewritten every frame so the line follows the moving source.
                m_line_renderer.SetPosition(0, laser_source_transform.position + laser_start_point_offset);
                m_line_renderer.SetPosition(1, laser_source_transform.position + LASER_END_POINT_OFFSET);
                
                // alpha advances after the wait, so the first frame of each sweep uses exactly the
                // initial width.
                yield return new WaitForEndOfFrame();
                alpha += Time.deltaTime * LASER_PULSATE_DURATION_INVERSE;
            }

            if (m_laser_expanding)
            {
                initial_width = LASER_WIDTH_THICK;
                target_width = LASER_WIDTH_THIN;

                m_laser_expanding = false;
            }
            else
            {
                initial_width = LASER_WIDTH_THIN;
                target_width = LASER_WIDTH_THICK;

                m_laser_expanding = true;
            }

        }

        // Reached only when the loop exits on its own; it clears the handle and removes the
        // request handler registered at the start.
        m_pulsate_coroutine = null;

        if (prize_claw_manager)
        {
            prize_claw_manager.unregister_claw_event_handler(turn_off_laser_during_claw_switch, PrizeClawManager.ClawEventEnum.CLAW_SWITCH_REQUEST);
        }
    }
    
    Color sample_color_wheel_normalized(float alpha)
    {
        // Example: alpha 0.3 falls in segment floor(1.2) = 1 with local position (0.3 - 0.25) * 4
        // = 0.2, which SmoothStep turns into 0.104, giving red 0.896 and green 1.
        int sample_range_start_index = Mathf.FloorToInt(alpha * NUM_COLOR_WHEEL_SEGMENTS);

        float sample_value_blender = (alpha - (sample_range_start_index * COLOR_WHEEL_SEGMENT_LENGTH)) * NUM_COLOR_WHEEL_SEGMENTS;

        sample_value_blender = Mathf.SmoothStep(0.0f, 1.0f, sample_value_blender);
        //doing some fancy Lerp things this works but really only works because the start and end of each segment is completely defined.  Red to Orange etc so I'm pretty much lerping between a and b by some factor t.  In this case Mathf.Lerp(0, 1, sample_value_blender) is used for 'a' or 'b' and this is just a predefined value by the amount of color segments.  1 = 1 and 0 = 0.

        Color sample_color_theta = new Color(0, 0, 0, 1.0f);

        // Segments run red to yellow, yellow to green, green to yellow and yellow back to red; an
        // alpha of exactly 1 gives index 4 and takes the red default.
        switch (sample_range_start_index)
        {
            //Red to Orange to Yellow.
            case 0:
                {                    
                    sample_color_theta.r = 1.0f;
                    sample_color_theta.g = sample_value_blender;
                }
                break;            
            case 1:
                {                    
                    sample_color_theta.r = 1.0f -sample_value_blender;
                    sample_color_theta.g = 1.0f;
                }
                break;
            case 2:
                {                    
                    sample_color_theta.g = 1.0f;
                    sample_color_theta.r = sample_value_blender;
                }
                break;
            case 3:
                {
                    sample_color_theta.g = 1.0f - sample_value_blender;
                    sample_color_theta.r = 1.0f;
                }
                break;
            default:
                return Color.red;
        }

        return sample_color_theta;       
    }

    /// <summary>
    /// Runs on a claw-switch request: it hides the line and arms reset_laser_after_claw_switch for
    /// the completed switch.
    /// </summary>
    void turn_off_laser_during_claw_switch()
    {
        set_laser_enabled(false);

        //When the claw has finished switching then reset the laser.
        PrizeClawManager prize_claw_manager = PrizeClawManager.get_instance();

        if (prize_claw_manager)
        {
            prize_claw_manager.register_claw_event_handler(reset_laser_after_claw_switch, PrizeClawManager.ClawEventEnum.CLAW_SWITCH);
        }
    }

    /// <summary>
    /// Re-enables the laser, which restarts the pulse and its request registration, then removes
    /// itself so it fires once per switch.
    /// </summary>
    void reset_laser_after_claw_switch()
    {
        set_laser_enabled(true);

        PrizeClawManager prize_claw_manager = PrizeClawManager.get_instance();

        if (prize_claw_manager)
        {
            prize_claw_manager.unregister_claw_event_handler(reset_laser_after_claw_switch, PrizeClawManager.ClawEventEnum.CLAW_SWITCH);
        }
    }
}
