/*
 * Exposes one shared HttpLinker and starts or stops it, logging any exception through
 * Logger.HandleError instead of letting it reach the caller.
 */
using System;

namespace App
{
    public static class HttpLinkerStartup
    {
        private static readonly HttpLinker _linker = new HttpLinker();

        public static HttpLinker Linker
        {
            get { return _linker; }
        }

        public static void StartHttpLinker()
        {
            try
            {
                // When the DisableHttpLinker option is set, starting does nothing, but
                // StopHttpLinker below still runs whatever the option says.
                if (OptionManager.CurrentOption.DisableHttpLinker)
                {
                    return;
                }
                else
                {
                    Linker.StartHttpLinker();
                }
            }
            catch (Exception ex)
            {
                Logger.HandleError(ex);
            }
        }

        public static void StopHttpLinker()
        {
            try
            {
                Linker.StopHttpLinker();
            }
            catch (Exception ex)
            {
                Logger.HandleError(ex);
            }
        }
    }
}
