/*
 * Registers view-model interfaces with the LightIoC container.
 */
namespace MITANOR.Installers
{
	using LightIoC;
	using ViewModels;
	using Interfaces;

	internal class ViewModelInstaller : ILightIoCInstaller
	{
		public void Install(IContainer container)
		{
			container.Register(Component.For<ILatestViewModel>().Use<LatestViewModel>().LifestyleTransient());
			// No lifestyle is given here, so the container's default applies.
			container.Register(Component.For<ISearchViewModel>().Use<SearchViewModel>());
		}
	}
}
