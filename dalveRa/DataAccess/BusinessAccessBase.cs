using System;

namespace dalveRa.DataAccess
{
    /// <summary>
    /// Base of the BAL classes: each instance opens its own DbContext on dalveRa.sqlite and closes
    /// it when disposed.
    /// </summary>
    public abstract class BusinessAccessBase : IDisposable
    {
        protected BusinessAccessBase()
        {
            DbContext = new DbContext();
        }

        protected DbContext DbContext { get; private set; }

        public void Dispose()
        {
            DbContext.Dispose();
        }
    }
}
