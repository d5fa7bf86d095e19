// The publisher's service-binder plugin, whose namespace the settings screen imports. The client
// calls nothing in it.
namespace BeldelixServiceBinder
{
    /// <summary>The plugin's entry; nothing in this client uses it.</summary>
    internal static class ServiceBinder
    {
    }
}
