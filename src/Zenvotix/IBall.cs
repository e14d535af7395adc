/*
 * Declares a ball contract with a single query: whether it has stopped.
 */
namespace Zenvotix
{
    public interface IBall
    {
        bool IsStopped();
    }
}
