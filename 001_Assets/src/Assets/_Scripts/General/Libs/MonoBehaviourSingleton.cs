using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Singleton pattern restricts the instantiation of a class to one "single" instance.
/// When using on MonoBehaviours, Might As Well Use Inheritance
/// </summary>
/// <typeparam name="T">The class implementing the singleton pattern.</typeparam>
public abstract class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    /// <summary>
    /// Protected constructor MonoBehaviours - can't really do it anyway
    /// </summary>
    protected MonoBehaviourSingleton() { }

    /// <summary>
    /// Read only property to the singleton instances.
    /// </summary>
    public static T Instance
    {
        get
        {
            // Recreates the holder if the static field is ever null, so the getter does not throw.
            if (s_singleton_object == null)
            {
                s_singleton_object = new SingletonObject<T>();
            }
            return s_singleton_object.Instance;
        }

        protected set
        {
            // Writes through the same holder, so whether the value lands in the test slot or the
            // scene slot is decided there.
            s_singleton_object.Instance = value;
        }
    }

    /// <summary>
    /// Create a unity test object for deterministic testing.
    /// </summary>
    public static T create_unit_test_instance(GameObject parent_object = null, Dictionary<string, object> serialized_fields = null)
    {
        return s_singleton_object.create_unit_test_instance(parent_object, serialized_fields);
    }

    // Backing field is static, so when the static singleton object instance changes the backing field still points to the same place
    private static SingletonObject<T> s_singleton_object = new SingletonObject<T>();
}


/// <summary>
/// Singleton instance that tracks a unit test object in cases of MonoBehaviours that require ACTUAL unit testing.
/// Used by singleton class only.
/// </summary>
public class SingletonObject<T> where T : MonoBehaviour
{
    /// <summary>
    /// Property to access singleton objects.
    /// </summary>
    public T Instance
    {
        get
        {
            // If we're engaged in a unit test and have no instance, create one
            if (UnitTest.UnitTestManager.IsUnitTestingActive &&
                m_unit_test_instance == null)
            {
                create_unit_test_instance();
            }

            // Once created, a test instance is returned even when testing is no longer active.
            if (m_unit_test_instance != null)
            {
                return m_unit_test_instance;
            }

            // if we do not have an instance, look for one in the scene
            if (m_instance == null || m_instance.gameObject == null)
            {
                m_instance = Object.FindObjectOfType(typeof(T)) as T;
            }

            return m_instance;
        }

        set
        {
            // While a test object exists, assignments replace the test instance and leave the
            // scene instance alone.
            if (m_unit_test_game_object != null)
            {
                m_unit_test_instance = value;
            }
            else
            {
                m_instance = value;
            }
        }
    }

    /// <summary>
    /// Supplementary function to create a unit test object. All public methods delegate to this (see create_unit_test_instance)
    /// </summary>
    public T create_unit_test_instance(GameObject parent_object = null, Dictionary<string, object> serialized_fields = null)
    {
        // Unregister before Destroy so the test-mode registry never holds an object that is being
        // destroyed. Only one test object per type is kept.
        if (m_unit_test_game_object != null)
        {
            SingletonUnitTestMode.remove_test_instance_object(m_unit_test_game_object);
            GameObject.Destroy(m_unit_test_game_object);
            m_unit_test_game_object = null;
        }

        m_unit_test_instance = UnityUnitTestHelper.create_unit_test_object<T>(parent_object: parent_object, serialized_fields: serialized_fields);
        m_unit_test_game_object = m_unit_test_instance.gameObject;
        m_unit_test_game_object.SetActive(false);
        SingletonUnitTestMode.add_test_instance_object(m_unit_test_game_object);

        return m_unit_test_instance;
    }

    private GameObject m_unit_test_game_object;
    private T m_unit_test_instance;
    private T m_instance;
}
