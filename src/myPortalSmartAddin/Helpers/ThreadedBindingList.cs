using System.ComponentModel;
using System.Threading;

namespace myPortalSmartAddin.Helpers
{
    /// <summary>
    /// A BindingList that raises its ListChanged events on the thread that created it (through
    /// that thread's SynchronizationContext), whichever thread changes it.
    /// </summary>
    internal class ThreadedBindingList<T> : BindingList<T>
    {
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        protected override void OnListChanged(ListChangedEventArgs e)
        {
            if (_context == null || _context == SynchronizationContext.Current)
            {
                base.OnListChanged(e);
                return;
            }
            _context.Post(state => base.OnListChanged(e), null);
        }
    }
}
