/*
 * Keeps a GameObject switched off. When m_stay_off_forever is set, Start sets the m_stay_disabled
 * lock and deactivates the object. After that, OnEnable switches the object off again each time it
 * is enabled while the lock is set. Other code can clear or set the lock through stay_disabled.
 */
using UnityEngine;

public class ForceDeactivate : MonoBehaviour
{
    [SerializeField] private bool m_stay_off_forever;
    [SerializeField] private bool m_affect_children = true;

    private bool m_stay_disabled;

    private void Start()
    {
        if (m_stay_off_forever)
        {
            m_stay_disabled = true;

            if (m_affect_children)
            {
                gameObject.SetActive(false);
            }

            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clearing this lets the next enable stay in effect; setting it makes the next OnEnable
    /// deactivate the object again.
    /// </summary>
    public bool stay_disabled
    {
        get { return m_stay_disabled; }
        set { m_stay_disabled = value; }
    }

    public bool stay_off_forever
    {
        // Read only in Start, so setting it after Start has run does not deactivate anything by
        // itself.
        set { m_stay_off_forever = value; }
    }

    public void OnEnable()
    {
        if (m_stay_disabled)
        {
            if (m_affect_children)
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }
        else if (m_affect_children)
        {
            this.gameObject.SetActive(true);
        }
    }
}
