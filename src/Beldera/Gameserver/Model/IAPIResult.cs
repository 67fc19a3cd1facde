/*
 * Holds the fields shared by API results (error text and code, raw response, token); Response adds
 * log_type.
 */
using Facebook.MiniJSON;

namespace Beldera.Gameserver.Model {

public abstract class IAPIResult {
	public string error;
	public int    errorCode;
	public string response;
	public string token;
}

public class Response : IAPIResult {
	public string log_type;
}
}
