/*
 * Runs a synchronous action on the thread pool as an awaitable Task.
 */
using System;
using System.Threading.Tasks;

namespace DorvaDor
{
    public class AwaitSyncOperation
    {
        public Task Execute(Action action)
        {
            return Task.Run(action);
        }
    }
}
