// The battle's helper namespace, which the battle screens import; what they call is declared where its callers find it.
namespace Func_Opt
{
}
