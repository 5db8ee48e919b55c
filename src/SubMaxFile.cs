using UnityEngine;

/// <summary>
/// Plain data holder. The strings default to null and isDefault defaults to false.
/// </summary>
public class SubMaxFile
{
    public string index;
    public string icon;
    public string name;
    public bool isDefault;
}
