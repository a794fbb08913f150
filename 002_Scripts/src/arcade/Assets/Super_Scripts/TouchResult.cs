/// <summary>
/// One touch of a frame, as InputManager hands the frame's touches to its listeners.
/// </summary>
public class TouchResult
{
}
