/// An interface for classes which will have their instances managed by a ResourcePool
public interface IPoolResource
{
	/// <summary>
	/// Settable so the pool can record which resource an instance came from.
	/// </summary>
	ResourceID ResourceID
	{
		get;
		set;
	}

	void return_to_pool();
}
