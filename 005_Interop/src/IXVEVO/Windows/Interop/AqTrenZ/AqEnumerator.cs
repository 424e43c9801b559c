/*
 * Adapts a native item-property enumerator into a .NET IDictionaryEnumerator. MoveNext pulls the
 * next key and value through the pointer wrapper and stores them as a boxed DictionaryEntry.
 * Current, Entry, Key and Value throw until MoveNext succeeds, and again after it returns false or
 * after Reset. Dispose or the finalizer releases the native reference and swaps in a zero pointer.
 */
namespace IXVEVO.Windows.Interop.AqTrenZ {
    internal partial class AqEnumerator : System.Collections.IDictionaryEnumerator, System.IDisposable {
        public virtual object Current {
            get {
                System.ValueType a = current_;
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
                return (System.Collections.DictionaryEntry)a;
            }
        }
        public virtual object Key {
            get {
                return Entry.Key;
            }
        }
        public virtual object Value {
            get {
                return Entry.Value;
            }
        }
        public virtual bool MoveNext() {
            string key;
            object value;
            unsafe {
                // A false result from Next means the native side has no more items, so clearing
                // current_ makes the accessors throw instead of returning the last entry.
                if (!items_.op_MemberSelection()->Next(out key, out value)) {
                    current_ = null;
                    return false;
                }
            }
            current_ = new System.Collections.DictionaryEntry(key, value);
            return true;
        }
        public virtual void Reset() {
            unsafe {
                items_.op_MemberSelection()->Reset();
            }
            // Clearing after the native Reset puts the enumerator before the first item, so
            // Current throws until MoveNext is called.
            current_ = null;
        }
        internal AqEnumerator(ItemPropertiesPointer items) {
            items_ = items;
        }
        ~AqEnumerator() {
            Dispose(false);
        }
        /// <summary>
        /// disposing is never read, so the finalizer and Dispose take the same release path.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            unsafe {
                IEnumItemProperties* items = items_.op_MemberSelection();
                if (items != null) {
                    items->Release();
                    // Swapping in a zero pointer leaves the wrapper with no reference to the
                    // object just released.
                    items_ = new ItemPropertiesPointer(System.IntPtr.Zero);
                }
            }
        }
        public void Dispose() {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        // A boxed DictionaryEntry, or null before the first and after the last item.
        private System.ValueType current_;
        private ItemPropertiesPointer items_;
    }
}
