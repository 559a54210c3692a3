/*
 * Runs an async body over each item using a Dataflow ActionBlock. All items are posted, the block
 * is completed, and its Completion task is returned. That task finishes after every body has
 * finished, or faults if any body throws.
 */
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;

namespace SollaLor.Helper
{
    public static class ParallelHelper
    {
        public static Task ParallelForEachAsync<T>(this System.Collections.Generic.IEnumerable<T> source, System.Func<T, Task> body, int maxDop = -1, System.Threading.Tasks.TaskScheduler scheduler = null)
        {
            // A maxDop of -1 means no limit on how many bodies run at once.
            var options = new ExecutionDataflowBlockOptions { MaxDegreeOfParallelism = maxDop };
            if (scheduler != null)
                options.TaskScheduler = scheduler;
            var block = new ActionBlock<T>(body, options);
            foreach (var item in source)
                block.Post(item);
            block.Complete();
            return block.Completion;
        }
    }
}
