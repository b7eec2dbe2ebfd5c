/// <summary>
/// Web service reply: a result string plus an untyped payload object.
/// </summary>
public class JSONResult
{
	public string result;
	public object payload;
}
