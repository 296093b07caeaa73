/*
 * Starts the action through the task factory and runs a nested dispatcher frame until the task
 * ends, so the UI keeps pumping. Wait then rethrows any failure as an AggregateException.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Releaser.Helper
{
    public  static class TaskFactoryExtensions
    {
        public static void ExecuteAndWaitNonBlocking(this TaskFactory taskFactory, Action action)
        {
            Task task = taskFactory.StartNew(action);
            DispatcherFrame nestedFrame = new DispatcherFrame();
            task.ContinueWith(_ => nestedFrame.Continue = false);
            Dispatcher.PushFrame(nestedFrame);
            task.Wait();
        }

    }
}
