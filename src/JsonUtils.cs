using System.Collections;

/// <summary>
/// Helpers for reading entries of the decoded server replies.
/// </summary>
public static class JsonUtils
{
    /// <summary>
    /// The entry as text; a missing or null entry gives string.Empty, so callers can test it with
    /// string.IsNullOrEmpty.
    /// </summary>
    public static string GetString(Hashtable t, string key)
    {
        if (t == null || t[key] == null)
        {
            return string.Empty;
        }
        return t[key].ToString();
    }
}
