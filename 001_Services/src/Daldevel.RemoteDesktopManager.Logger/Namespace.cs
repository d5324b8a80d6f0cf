// Namespace imported by the sources; its types are not used by the program.
namespace Daldevel.RemoteDesktopManager.Logger
{
}
