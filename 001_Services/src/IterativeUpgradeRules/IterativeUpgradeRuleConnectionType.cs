/*
 * A sealed ConnectionFix whose array overload of Fix hands the connections straight to the base
 * implementation and returns its result unchanged.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
    // ReSharper disable once UnusedMember.Global
    public sealed class DefaultConnectionFix : ConnectionFix
    {
        #region Constructors

        public DefaultConnectionFix()
        {
        }

        #endregion

        #region Base Class Member Overrides

        public override bool Fix(Connection[] connections)
        {
            return base.Fix(connections);
        }

        #endregion
    }
}
