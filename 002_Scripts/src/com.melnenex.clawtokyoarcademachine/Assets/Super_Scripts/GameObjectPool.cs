using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps inactive prefab instances. Objects are handed out active and deactivated when returned.
/// </summary>
public class GameObjectPool : MonoBehaviour
{
    private Stack<GameObject> m_pool;

    //stored variables
    private GameObject m_prefab;
    private uint m_initial_count;

    // anonymous object to lock-down use of the pool
    private readonly object m_pool_lock = new object();

    public void init(uint initial_count, uint initial_capacity, GameObject prefab)
    {
        // initial_capacity only presizes the stack. initial_count is the number of instances
        // actually created.
        m_pool = new Stack<GameObject>((int)initial_capacity);
        m_initial_count = initial_count;

        // A null prefab leaves the pool empty and the stored prefab unchanged.
        if (prefab != null)
        {
            m_prefab = prefab;

            for (uint i = 0; i < initial_count; ++i)
            {
                GameObject instance = Instantiate(prefab);

                // Unity's overloaded null check also catches destroyed objects.
                if (instance)
                {
                    instance.SetActive(false);
                    m_pool.Push(instance);
                }
                else
                {
                    Debug.LogError("Could not instatiate GameObject: " + prefab.name + " for a GameObjectPool!");
                }
            }
        }
        else
        {
            Debug.LogError("Prefab parameter was null!");
        }
    }

    /// <summary>
    /// this destroys all objects in the pool and repopulates it with new instances of the prefab.
    /// </summary>
    /// <param name="prefab"></param>
    public void repopulate(GameObject prefab)
    {
        if (prefab != null)
        {
            m_prefab = prefab;
            repopulate();
        }
        else
        {
            Debug.LogError("Prefab parameter was null!");
        }
    }

    /// <summary>
    /// this destroys all objects in the pool and repopulates it with new instances of the prefab.
    /// </summary>
    public void repopulate()
    {
        if (m_prefab != null)
        {
            // Only pooled instances are destroyed. Objects currently handed out remain.
            destroy_all_objects();

            for (uint i = 0; i < m_initial_count; ++i)
            {
                GameObject instance = Instantiate(m_prefab);

                if (instance)
                {
                    instance.SetActive(false);
                    m_pool.Push(instance);
                }
                else
                {
                    Debug.LogError("Could not instatiate GameObject: " + m_prefab.name + " for a GameObjectPool!");
                }
            }
        }
        else
        {
            Debug.LogError("GameObjectPool prefab is null!");
        }
    }


    public GameObject get_prefab()
    {
        return m_prefab;
    }


    /// <summary>
    /// This function is to assume that a returned GameObject is a prefab instance that should be stored in this pool.
    /// This function should robustly determine if a GameObject passed to it is an instance of the prefab
    /// Of code, this function is terrible, but I don't really care because use of this function should be avoided
    /// </summary>
    public bool is_object_prefab_instance(GameObject game_object)
    {
        // The check matches by name only, against the exact prefab name or the "(Clone)" suffix
        // Unity adds on Instantiate.
        return (game_object.name == m_prefab.name) || (game_object.name == m_prefab.name + "(Clone)");
    }

    public GameObject get_object()
    {
        lock (m_pool_lock)
        {
            GameObject instance = null;

            //allocate a new item if the pool is empty...
            if (m_pool.Count == 0)
            {
                // When the pool is empty, a new instance is returned directly. It keeps the
                // prefab's own active state because SetActive is not called.
                instance = Instantiate(m_prefab);

                return instance;
            }

            //return the top item on the stack...
            instance = m_pool.Pop();

            instance.SetActive(true);

            return instance;
        }
    }

    public void return_object(GameObject game_object)
    {
        if (game_object == null)
        {
            Debug.LogWarning("Cannot return null object to pool!");

            return;
        }

        lock (m_pool_lock)
        {
            // Contains is a linear scan. Duplicates are rejected so one object cannot be handed
            // out twice.
            if (!m_pool.Contains(game_object))
            {
                game_object.SetActive(false);
                m_pool.Push(game_object);
            }
            else
            {
                Debug.LogWarning("Pool already contains item: " + game_object.ToString());
            }
        }
    }

    public int get_count()
    {
        lock (m_pool_lock)
        {
            return m_pool.Count;
        }
    }

    public void destroy_all_objects()
    {
        lock (m_pool_lock)
        {
            // This stops at the first destroyed entry on top, and entries below it stay.
            while ((m_pool.Count > 0) && (m_pool.Peek() != null))
            {
                Destroy(m_pool.Pop());
            }
        }
    }
}
