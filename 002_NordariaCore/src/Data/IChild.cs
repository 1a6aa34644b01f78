/*
 * Gives an object access to its owning parent of type T.
 */
namespace Nordaria.Core.Data
{
    public interface IChild<T>
    {
        T Parent { get; }
    }
}
