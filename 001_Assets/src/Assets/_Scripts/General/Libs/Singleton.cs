/// <summary>
/// The Singleton pattern restricts the instantiation of a class to one "single" instance.
/// </summary>
/// <typeparam name="SingletonClass">The type of the singleton class.</typeparam>
public abstract class Singleton<SingletonClass> where SingletonClass : class, new()
{
    /// <summary>
    /// Protected default constructor
    /// Use instance property if methods need to be invoked
    /// </summary>
    protected internal Singleton() { }

    /// <summary>
    /// Private copy constructor
    /// Use instance property if methods need to be invoked
    /// </summary>
    private Singleton(Singleton<SingletonClass> copy_object) { }

    /// <summary>
    /// Read only property to the singleton instances.
    /// </summary>
    public static SingletonClass Instance
    {
        get
        {
            // Called on every read so the instance for the current mode always exists.
            Singleton<SingletonClass>.instantiate();

            // Test and normal instances are kept separately. Turning test mode on or off switches
            // which one is returned without discarding the other.
            if (UnitTest.UnitTestManager.IsUnitTestingActive)
            {
                return s_unit_test_instance;
            }

            return s_instance;
        }
    }

    /// <summary>
    /// Instantiate the singleton.
    /// </summary>
    public static void instantiate()
    {
        if (UnitTest.UnitTestManager.IsUnitTestingActive)
        {
            if (Singleton<SingletonClass>.s_unit_test_instance == null)            
            {
                Singleton<SingletonClass>.s_unit_test_instance = new SingletonClass();
                // Only the test instance is registered with SingletonUnitTestMode, so the test
                // mode can find it.
                SingletonUnitTestMode.add_test_instance_object(Singleton<SingletonClass>.s_unit_test_instance);
            }

            return;
        }

        if (Singleton<SingletonClass>.s_instance == null)
        {
            Singleton<SingletonClass>.s_instance = new SingletonClass();
        }
    }

    // Singleton instance.
    private static SingletonClass s_instance = null;

    // Unit test instance
    private static SingletonClass s_unit_test_instance = null;
}
