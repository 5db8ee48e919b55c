/// <summary>
/// Helpers for Unity objects.
/// </summary>
public static class ObjectExtensions
{
    /// <summary>
    /// A copy of the object, e.g. a prefab loaded from Resources (Object.Instantiate).
    /// </summary>
    public static T Clone<T>(this T original) where T : UnityEngine.Object
    {
        return UnityEngine.Object.Instantiate(original);
    }
}
