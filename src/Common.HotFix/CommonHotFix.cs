// The namespace of the client's shared hot-fix helpers, which proxies import.
namespace Common.HotFix
{
}
