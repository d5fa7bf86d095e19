// Stand-in for UnityEngine.AI (navigation). The client imports the namespace and uses nothing
// from it; the agent is here so the namespace exists. Nothing moves.
namespace UnityEngine.AI
{
    public partial class NavMeshAgent : Behaviour
    {
    }
}
