using System.Collections.Generic;

/// <summary>
/// Counterpart of INamedValueProvider: lists the named values it may read.
/// </summary>
public interface INamedValueConsumer
{
    // Names of all the named values that we might look for
    IEnumerable<string> NamedValues { get; }
}
