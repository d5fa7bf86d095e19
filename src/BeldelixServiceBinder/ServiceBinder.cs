// The publisher's service-binder plugin, whose namespace the settings screen imports. The client
// calls nothing in it.
namespace BeldelixServiceBinder
{
}
