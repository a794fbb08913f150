/*
 * Picks a device category once in Awake from the iPhone generation and a mapping list set in the
 * Inspector, and exposes it through the first registered instance.
 */
using UnityEngine;

public class ScalabilityManager : MonoBehaviour {


    public enum DeviceCategories
    {
        DEVICE_LOW,
        DEVICE_MEDIUM,
        DEVICE_HIGH
    };

    DeviceCategories m_current_device_category;

    [SerializeField]
    DeviceCategories m_treat_unknown_as = DeviceCategories.DEVICE_HIGH;

    [SerializeField]
    DeviceMappings[] m_device_mappings = new DeviceMappings[1];

    [System.Serializable]
    class DeviceMappings
    {
        public iPhoneGeneration iphone_gen;
        public DeviceCategories device_category;
        public bool device_is_iphone = true;
    }

    static ScalabilityManager s_instance = null;

    public void Awake()
    {
        // Unity's bool check is false for a null or destroyed instance, so only the first manager
        // registers. Later ones log an error but still compute their own category.
        if (s_instance == false)
        {
            s_instance = this;
        }
        else
        {
            Debug.LogError("More than one ScalabilityManager in scene");
        }


        iPhoneGeneration iphone_generation = iPhoneSettings.generation;

        if (iphone_generation != iPhoneGeneration.Unknown)
        {
            // The first mapping marked as iPhone with a matching generation wins, and later
            // duplicates are ignored.
            foreach (DeviceMappings device_mapping in m_device_mappings)
            {
                if (device_mapping.device_is_iphone == true && device_mapping.iphone_gen == iphone_generation)
                {
                    m_current_device_category = device_mapping.device_category;
                    return;
                }
            }
        }



        // Reached for an unknown generation or when no mapping matches. The default is
        // DEVICE_HIGH.
        m_current_device_category = m_treat_unknown_as;

    }

    public static ScalabilityManager get_instance()
    {
        return s_instance;
    }

    public DeviceCategories get_current_device_category()
    {
        return m_current_device_category;
    }

    public static DeviceCategories get_current_device_category_static()
    {
        if (s_instance)
        {
            return s_instance.get_current_device_category();
        }

        // Callers get the lowest category while no instance is registered, such as before any
        // Awake runs.
        return DeviceCategories.DEVICE_LOW;
    }
}
