/*
 * Declares a one-method logging contract taking any object as message.
 */
namespace MITEVEX.Utility.Core
{
    public interface ILog
    {
        void Write(object message);
    }
}
