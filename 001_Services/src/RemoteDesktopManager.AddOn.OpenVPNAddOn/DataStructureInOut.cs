// Namespace imported by the OpenVPN add-on; its types are not used by the program. Declared here because no
// compiled folder is named after it.
namespace RemoteDesktopManager.DataStructure.InOut
{
}
