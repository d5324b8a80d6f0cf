/*
 * Defines a base for objects that notify subscribers through a Changed event, passing themselves
 * as the argument. Handlers are added and removed without locks, using compare-and-swap loops on
 * the delegate field. RaiseChanged records that a notification happened, which HasRaised then
 * reports. Subclasses supply Category and Label, and all of them share one static Args array.
 */
namespace App {
    using System;
    using System.Threading;

    public abstract class ObservableBase : IDisposable {
        /// <summary>
        /// Becomes true on the first RaiseChanged call; no shown code resets it.
        /// </summary>
        private bool hasRaised;
        private Action<ObservableBase> changed;
        private static string[] args;

        public ObservableBase() {
        }

        public event Action<ObservableBase> Changed {
            // Builds the combined delegate from a snapshot and installs it only if the field still
            // holds that snapshot. If another thread changed the field in between, CompareExchange
            // returns the newer value, and the loop retries from it so that neither handler is
            // lost.
            add {
                Action<ObservableBase> action = this.changed;
                while (true) {
                    Action<ObservableBase> comparand = action;
                    Action<ObservableBase> source = (Action<ObservableBase>) Delegate.Combine(comparand, value);
                    action = Interlocked.CompareExchange<Action<ObservableBase>>(ref this.changed, source, comparand);
                    if (ReferenceEquals(action, comparand)) {
                        return;
                    }
                }
            }
            // Uses the same retry loop as add. Removing a handler that is not subscribed leaves
            // the list unchanged, and the exchange still succeeds.
            remove {
                Action<ObservableBase> action = this.changed;
                while (true) {
                    Action<ObservableBase> comparand = action;
                    Action<ObservableBase> source = (Action<ObservableBase>) Delegate.Remove(comparand, value);
                    action = Interlocked.CompareExchange<Action<ObservableBase>>(ref this.changed, source, comparand);
                    if (ReferenceEquals(action, comparand)) {
                        return;
                    }
                }
            }
        }

        public bool HasRaised {
            get {
                return this.hasRaised;
            }
        }

        public abstract ApplicationBase Category { get; }

        public abstract string Label { get; }

        /// <summary>
        /// A static property, so every instance of every subclass reads and writes the same array.
        /// </summary>
        protected static string[] Args {
            get {
                return args;
            }
            set {
                args = value;
            }
        }

        public virtual void Dispose() {
        }

        /// <summary>
        /// The flag is set before any handler runs, so a handler that reads HasRaised already sees
        /// true.
        /// </summary>
        protected void RaiseChanged() {
            this.hasRaised = true;
            if (this.changed != null) {
                this.changed(this);
            }
        }
    }
}
