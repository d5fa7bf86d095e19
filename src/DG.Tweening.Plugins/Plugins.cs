// DOTween's plugin namespaces (path tweens and tween options), which the adventure map imports; it
// uses nothing in them, so the namespaces alone stand here.
namespace DG.Tweening.Plugins.Core.PathCore
{
}

namespace DG.Tweening.Plugins.Options
{
}
