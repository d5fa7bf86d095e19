// The client's common UI helpers' namespace, which screens import; what they call from it is declared where its callers find it.
namespace UI.Common
{
}
