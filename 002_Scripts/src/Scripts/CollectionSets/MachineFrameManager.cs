/*
 * Swaps which machine frame is shown under this object and remembers the choice per scene. A
 * scene-placed default frame is only shown or hidden, while an unlockable frame is instantiated
 * from the serialized array when chosen and destroyed when replaced. The index of the shown frame,
 * with -1 for the default, is the state that toggle_machine_frame changes, save_instance_data
 * writes and load_instance_data replays through toggle_machine_frame. init must run before any
 * toggle or load so the current frame is set.
 */
using System;
using UnityEngine;

public class MachineFrameManager : MonoBehaviour
{
    /// <summary>
    /// Scene object that stands for index -1; this class hides or shows it but never destroys it.
    /// </summary>
    [SerializeField] private MachineFrame       m_default_machine_frame;
    [SerializeField] private MachineFrame[]     m_unlockable_machine_frames;
    
    private MachineFrame    m_current_machine_frame; 
    /// <summary>
    /// -1 means the default frame is showing; any other value is the array slot whose copy is
    /// showing.
    /// </summary>
    private int             m_current_machine_frame_index = -1;
    private static MachineFrameManager 
                            s_instance = null;

    public static event Action on_machine_frame_changed_event;

    /// <summary>
    /// The first instance becomes the shared one; later instances log an error and are never
    /// returned by get_instance.
    /// </summary>
    void Awake()
    {
        if (!s_instance)
        {
            s_instance = this;
        }
        else
        {
            Debug.LogError("More than one MachineFrameManager in scene!");
        }
    }

    public static MachineFrameManager get_instance()
    {
        return s_instance;
    }

    /// <summary>
    /// With no default assigned this logs and stops, leaving the current frame null.
    /// </summary>
    public void init()
    {
        m_current_machine_frame = m_default_machine_frame;
        if (!m_current_machine_frame)
        {
            Debug.LogError("No Machine Frame hooked up to manager!");
            return;
        }

        m_current_machine_frame.init();
    }

    /// <summary>
    /// A valid slot switches to a fresh copy of that entry, an out-of-range index falls back to the
    /// default, and the current index does nothing. Example: index 2 while the default shows hides
    /// the default, instantiates entry 2 under this object, stores 2 and raises the event. When the
    /// chosen slot is empty nothing switches, but the current frame's init still runs.
    /// </summary>
    public void toggle_machine_frame(int index)
    {
        // An empty unlock list leaves the current frame as it is, even for an index that would
        // reset to the default.
        if (m_unlockable_machine_frames != null && m_unlockable_machine_frames.Length == 0)
        {
            return;
        }

        // This also makes loading -1 while the default shows a no-op.
        if (m_current_machine_frame_index == index)
        {
            // same index, do nothing
            return;
        }

        if (MathHelper.within(index, 0, m_unlockable_machine_frames.Length))
        {
            // index is a valid machine from the list, activate that machine frame
            if (m_unlockable_machine_frames[index])
            {
                if (m_current_machine_frame_index == index)
                {
                    Destroy(m_current_machine_frame.gameObject);
                    m_current_machine_frame = m_default_machine_frame;
                    m_current_machine_frame.gameObject.SetActive(true);
                    m_current_machine_frame_index = -1;
                }
                else
                {
                    // delete old machine frame
                    if (m_current_machine_frame_index == -1)
                    {
                        // The default is only hidden so it can be shown again; copies are
                        // destroyed because each switch makes a new one.
                        m_current_machine_frame.gameObject.SetActive(false);
                    }
                    else
                    {
                        Destroy(m_current_machine_frame.gameObject);
                    }

                    MachineFrame new_machine_frame = Instantiate(m_unlockable_machine_frames[index] as MachineFrame);
                    // hold onto transforms!
                    Quaternion rot = new_machine_frame.transform.localRotation;
                    Vector3 loc = new_machine_frame.transform.localPosition;
                    Vector3 scale = new_machine_frame.transform.localScale;
                    // Setting parent keeps the world pose and changes the local values, so the
                    // saved local rotation, position and scale are put back to place the copy
                    // relative to this object as in its template.
                    new_machine_frame.transform.parent = gameObject.transform;
                    new_machine_frame.transform.localRotation = rot;
                    new_machine_frame.transform.localPosition = loc;
                    new_machine_frame.transform.localScale = scale;

                    m_current_machine_frame = new_machine_frame;
                    m_current_machine_frame_index = index;

                    if (on_machine_frame_changed_event != null)
                    {
                        on_machine_frame_changed_event();
                    }
                }
            }
        }
        else
        {
            // index is not valid, default back
            if (m_current_machine_frame && m_current_machine_frame != m_default_machine_frame)
            {
                // current is not default, destroy
                Destroy(m_current_machine_frame.gameObject);
            }

            // Reached for any index outside the list, such as -1; the event fires even when the
            // default was already showing.
            m_current_machine_frame = m_default_machine_frame;
            m_current_machine_frame.gameObject.SetActive(true);
            m_current_machine_frame_index = -1;

            if (on_machine_frame_changed_event != null)
            {
                on_machine_frame_changed_event();
            }
            
        }

        m_current_machine_frame.init();
    }

    public int get_current_machine_frame_idx()
    {
        return m_current_machine_frame_index;
    }

    public void save_instance_data(int scene)
    {
        SaveSystem.set_int("MachineFrameManager::scene_" + 
            scene.ToString()+ "::current_frame", m_current_machine_frame_index);
    }

    public void load_instance_data(int scene)
    {
        // The current index is the fallback, so with no saved key the toggle below sees the same
        // index and returns.
        int current_frame_index = SaveSystem.get_int("MachineFrameManager::scene_" + scene.ToString() +
                    "::current_frame", m_current_machine_frame_index);
        toggle_machine_frame(current_frame_index);
    }
}
