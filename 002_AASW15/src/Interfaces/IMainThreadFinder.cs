/*
 * Runs an action on the main thread and returns a task for the caller to await.
 */
using System;
using System.Threading.Tasks;
namespace AASW15.Interfaces;

public interface IMainThreadFinder
{
    Task InvokeOnMainThreadAsync(Action action);
}
