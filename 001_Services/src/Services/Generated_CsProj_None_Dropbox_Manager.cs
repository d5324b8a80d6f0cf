/*
 * Subclasses SqlAttachmentStore, overriding IsEnabled and IsAvailable so both always report true,
 * regardless of any state.
 */
namespace App {
    public sealed class AlwaysEnabledFeature : SqlAttachmentStore {
        public AlwaysEnabledFeature() { }
        public override bool IsEnabled {
            get { return true; }
        }
        public override bool IsAvailable {
            get { return true; }
        }
    }
}
