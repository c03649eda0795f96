/// <summary>
/// How a level scene is loaded: on its own, added with a separate client scene, or as an element
/// whose client part is not wanted.
/// </summary>
public enum LoadingSceneMode
{
    Single,
    Additive,
    Element
}
