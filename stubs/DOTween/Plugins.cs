// Stand-in for DOTween's plugin namespaces (path tweens and tween options). The client imports
// them and uses nothing from them; one type each is here so the namespaces exist.
namespace DG.Tweening.Plugins.Core.PathCore
{
    /// <summary>A path for a path tween; none is built here.</summary>
    public partial class Path
    {
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>The options of a path tween; none are set here.</summary>
    public partial struct PathOptions
    {
    }
}
