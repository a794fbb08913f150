/*
 * Moves a thrown bomb from where it is spawned to a target over a fixed travel time, then explodes
 * it once a separate fuse timer runs out. init must run first to capture the start point and the
 * lerp speed. After that, update is driven once per frame by its owner. explode pushes nearby
 * spawned objects and plays the explosion effect at the bomb's current position.
 */
using UnityEngine;

public class BonusBomb : MonoBehaviour
{
    [SerializeField]
    private float m_time_until_explosion = 2.0f;
    [SerializeField]
    private float m_time_bomb_travels = 1.0f;

    [SerializeField]
    private float m_explosion_force = 2.0f;
    [SerializeField]
    private float m_explosion_radius = 1.5f;
    [SerializeField]
    private float m_explosion_lift = 1.0f;

    private Vector3 m_start_location = new Vector3();
    private Vector3 m_target_location = new Vector3();

    private float m_lerp_factor = 0.0f;
    private float m_lerp_delta_modifier = 1.0f;
    private float m_delta_y;

    public void init(Vector3 target_location)
    {
        m_start_location = transform.position;
        m_target_location = target_location;
        // Converts the travel time into lerp progress per second: 1.0 s gives 1.0 per second, and
        // 0.5 s gives 2.0.
        m_lerp_delta_modifier = 1.0f / m_time_bomb_travels;

        m_delta_y = m_target_location.y - m_start_location.y;
    }

    public void update()
    {
        if (m_lerp_factor <= 1.0f)
        {
            m_lerp_factor += Time.deltaTime * m_lerp_delta_modifier;

            // Vector3.Lerp clamps the factor, so the frame that overshoots 1 still lands exactly
            // on the target.
            transform.position = Vector3.Lerp(m_start_location, m_target_location, m_lerp_factor);
        }

        // The fuse counts down independently of travel, so with the default values the bomb lands
        // at 1 s and explodes after 2 s.
        m_time_until_explosion -= Time.deltaTime;

        if (m_time_until_explosion < 0.0f)
        {
            explode();
        }
    }

    public void explode()
    {
        Spawner spwnr = Spawner.get_instance();

        if (spwnr)
        {
            spwnr.cause_explosion_to_spawned_objects(m_explosion_force, transform.position, m_explosion_radius, m_explosion_lift);
        }

        //do explosion effect
        FXManager fx_mgr = FXManager.get_instance();

        if (fx_mgr)
        {
            fx_mgr.clone_and_activate_fx(FXManager.FXTypes.FX_EXPLOSION, transform.position);
        }
    }

    /// <summary>
    /// True once the fuse has passed zero, which is the same test update uses to trigger explode.
    /// </summary>
    public bool did_explode()
    {
        return (m_time_until_explosion < 0.0f);
    }
}
