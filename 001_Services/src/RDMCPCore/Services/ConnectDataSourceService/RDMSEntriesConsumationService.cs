/*
 * Overrides two capability flags of SqlConnectionStateStore to report handbook reading and
 * mark-as-closed support unconditionally.
 */
namespace App
{
    public sealed class UnrestrictedHandbookPolicy : SqlConnectionStateStore
    {
        #region Properties
        
        public override bool CanReadHandbook => true;

        public override bool SupportsMarkAsClosed => true;

        #endregion
    }
}
