/// <summary>
/// Contract for platform HTTP calls: connect a request to its response object, then complete or
/// fail it.
/// </summary>
public interface INativeHttpCall
{
	void connect(HttpCallRequest request, HttpCallResponse response);
	void remove_native_call(HttpCallResponse response);
	void complete(HttpCallResponse response);
	void complete_with_error(HttpCallResponse response);
	int default_timeout();
}
