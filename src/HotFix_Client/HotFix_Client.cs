// The client main assembly's namespace; in this build its classes stand in src/Main.
namespace HotFix_Client
{
}
