/// <summary>
/// Normal is the zero value; Japanese levels swap the start and end stingers.
/// </summary>
public enum AmbianceType
{
    Normal,
    Japanese
}
