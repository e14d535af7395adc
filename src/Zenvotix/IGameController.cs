/*
 * Declares a generic lookup of a manager by its reference type T.
 */
namespace Zenvotix
{
    public interface IGameController
    {
        T GetComponentManager<T>() where T : class;
    }
}
