/// A class that can register named callbacks with the CallbackRegistry
public interface ICallbackProvider
{
	/// Registers our named callbacks with the CallbackRegistry
	void register_callbacks(bool for_validation = false);
}
