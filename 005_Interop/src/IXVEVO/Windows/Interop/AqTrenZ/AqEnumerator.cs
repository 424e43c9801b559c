namespace IXVEVO.Windows.Interop.AqTrenZ {
    internal partial class AqEnumerator : System.Collections.IDictionaryEnumerator, System.IDisposable {
        public virtual object Current {
            get {
                System.ValueType a = current_;
                // Null means no entry is selected, so access throws instead of returning null.
                if (a == null) {
                    throw new System.InvalidOperationException();
                }
                return a;
            }
        }
        public virtual System.Collections.DictionaryEntry Entry {
            get {
                System.ValueType a = current_;
                if (a == null) {
                    throw new System.InvalidOperationException();
                }
                // Unboxing throws InvalidCastException if the stored value is not a
                // DictionaryEntry.
                return (System.Collections.DictionaryEntry)a;
            }
        }
        public void Dispose() {
            Dispose(true);
            // Runs after Dispose(true) so the finalizer is skipped once disposal has happened.
            System.GC.SuppressFinalize(this);
        }
    }
}
