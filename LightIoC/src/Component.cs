/*
 * Starts a fluent registration by creating a ComponentRegister whose Service is the requested
 * type.
 */
namespace LightIoC
{
    public static class Component
    {
        public static ComponentRegister For<TService>() where TService : class
        {
            return new ComponentRegister
                       {
                           Service = typeof (TService)
                       };
        }
    }
}
