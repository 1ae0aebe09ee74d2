/*
 * Single-method contract for modules needing an Initialize call; ProtocolBase implements it empty.
 */
namespace InterfaceLib
{
    public interface IModule
    {
       void Initialize();
    }
}
