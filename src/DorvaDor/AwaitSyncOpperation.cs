using System;
using System.Threading.Tasks;

namespace DorvaDor
{
    public class AwaitSyncOpperation
    {
        public Task Execute(Action action)
        {
            return Task.Run(action);
        }
    }
}
