/*
 * Contract for an input layer that decides whether touch processing continues past it.
 */
using System.Collections.Generic;

public interface IInputLayer
{
	bool should_continue_processing(List<TouchResult> touches);
}
