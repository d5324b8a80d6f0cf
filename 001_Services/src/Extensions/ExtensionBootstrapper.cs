/*
 * Starts the extension check by passing it straight to Diagnostics2.Dialogs.RunExtensionCheck.
 */
namespace App
{
    public static class ExtensionBootstrapper
    {
        public static void RunExtensionCheck()
        {
            Diagnostics2.Dialogs.RunExtensionCheck();
        }
    }
}
