/// <summary>
/// Names three outcomes for an asynchronous request: failure, cached, or loading.
/// </summary>
public enum AsyncResultType
{
	Failure = 0,
	Cached = 1,
	Loading = 2,
}
