using System.Collections.Generic;

/// <summary>
/// Counterpart of ICallbackProvider: lists the callback names it may invoke.
/// </summary>
public interface ICallbackConsumer
{
    // Names of all the callbacks that we might call
    IEnumerable<string> CallbackNames { get; }
}
