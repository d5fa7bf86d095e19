// The engine's navigation namespace, which the level loader imports; it uses nothing in it, so
// the namespace alone stands here.
namespace UnityEngine.AI
{
}
