/*
 * Mission marker that shows and hides its own GameObject, adding a ForceDeactivate component whose
 * stay_disabled flag is cleared just before showing and set just after hiding. init runs from
 * Awake, and because it is virtual, a subclass's override runs there too.
 */
using UnityEngine;

public class MissionIndicator : MonoBehaviour
{
    private ForceDeactivate                 m_force_deactivate;

    public virtual void init()
    {
        m_force_deactivate = gameObject.AddComponent<ForceDeactivate>();
        if(m_force_deactivate)
            m_force_deactivate.stay_disabled = true;
        else
            Debug.Log("Could not add a ForceDeactivate component to MissionIndicator.");
    }
    
    void Awake()
    {
        init();
    }

    public virtual void enable()
    {
        if(m_force_deactivate)
            m_force_deactivate.stay_disabled = false;

        gameObject.SetActive(true);
    }

    public virtual void disable()
    {
        gameObject.SetActive(false);
        if(m_force_deactivate)
            m_force_deactivate.stay_disabled = true;
    }
}
