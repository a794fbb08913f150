/// Interface for a class that can register NamedValues with the NamedValueRegistry
public interface INamedValueProvider
{
	/// Registers our local named values with the NamedValueRegistry
	void register_named_values();
}
