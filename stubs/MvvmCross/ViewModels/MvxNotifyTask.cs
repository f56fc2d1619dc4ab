// Stand-in for MvvmCross (not served here): the watched Initialize task of a view model.
using System;
using System.Threading.Tasks;

namespace MvvmCross.ViewModels
{
    public sealed class MvxNotifyTask
    {
        private MvxNotifyTask(Task task)
        {
            Task = task;
            TaskCompleted = Watch(task);
        }

        public Task Task { get; }

        /// <summary>
        /// Completes when the task ends, faulted or not; the fault is kept in Exception.
        /// </summary>
        public Task TaskCompleted { get; }

        public bool IsCompleted => Task.IsCompleted;
        public bool IsFaulted => Task.IsFaulted;
        public Exception Exception => Task.Exception;

        public static MvxNotifyTask Create(Func<Task> function)
        {
            Task task;
            try
            {
                task = function();
            }
            catch (Exception ex)
            {
                task = Task.FromException(ex);
            }
            return new MvxNotifyTask(task);
        }

        private static async Task Watch(Task task)
        {
            try
            {
                await task;
            }
            catch
            {
            }
        }
    }
}
