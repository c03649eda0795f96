/// <summary>
/// Action events the server reports for a player; no value is named by the client yet.
/// </summary>
public enum EventDataType
{
}
