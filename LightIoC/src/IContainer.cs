/*
 * Contract for registering components and resolving them by service type and optional key.
 */
namespace LightIoC
{
    public interface IContainer
    {
        void Register(ComponentRegister componentRegister);
        T Resolve<T>(string key = null) where T : class;
    }
}
