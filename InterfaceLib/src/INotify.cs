/*
 * Single-method contract for objects that announce a change through NotifyChanged.
 */
namespace InterfaceLib
{
    public interface INotify
    {
        void NotifyChanged();
    }
}
