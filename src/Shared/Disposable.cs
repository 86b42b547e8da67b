/*
 * Base class for the dispose pattern. Dispose and the finalizer both go through Dispose(bool),
 * where an atomic flag lets OnDispose run at most once. The Disposed event fires only on explicit
 * disposal, never from the finalizer.
 */
using System;
using System.Threading;

namespace Shared
{
    public abstract class Disposable : IDisposable
    {

        private int disposed = 0;

        protected abstract void OnDispose(bool disposing);

        protected bool IsDisposed => Thread.VolatileRead(ref disposed) == 1;

        protected void CheckDisposed()
        {
            if (IsDisposed)
                throw new ObjectDisposedException(GetType().FullName);
        }

        ~Disposable()
        {
            Dispose(false);
        }

        public event EventHandler Disposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // CompareExchange switches the flag from 0 to 1 atomically, so a racing second Dispose
            // or a later finalizer sees 1 and does nothing.
            if (Interlocked.CompareExchange(ref disposed, 1, 0) == 0)
            {
                OnDispose(disposing);

                if (disposing)
                    Disposed?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
