/*
 * Contract for a unit that adds its registrations to a given container.
 */
namespace LightIoC
{
    public interface ILightIoCInstaller
    {
        void Install(IContainer container);
    }
}
