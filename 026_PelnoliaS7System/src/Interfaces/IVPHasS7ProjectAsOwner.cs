/*
 * Exposes a read-only flag telling whether the owner is an S7 project.
 */
namespace Pelnolia.S7System.Interfaces
{
    public interface IVPHasS7ProjectAsOwner
    {
        bool HasS7ProjectAsOwner { get; }
    }
}
