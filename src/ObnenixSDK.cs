// Names under which DataManager reaches the app's own things (DataManager.cs: using ObnenixSDK.UI,
// using Obnenix.Super, ObnenixSDK.EventKey.OnReturnErr).

namespace ObnenixSDK
{
    /// <summary>
    /// ObnenixSDK.EventKey.OnReturnErr is the global EventKey.OnReturnErr under a second name: one key,
    /// so the listener DataManager registers is the one Interface triggers and LoadingPercent removes.
    /// </summary>
    public static class EventKey
    {
        public const global::EventKey OnReturnErr = global::EventKey.OnReturnErr;
    }
}

namespace ObnenixSDK.UI
{
    // Imported by DataManager, nothing used from it; a namespace exists only through a type.
    internal static class NamespaceHolder { }
}

namespace Obnenix.Super
{
    // Imported by DataManager, nothing used from it; a namespace exists only through a type.
    internal static class NamespaceHolder { }
}
