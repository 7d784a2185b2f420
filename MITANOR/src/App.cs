/*
 * Application object that builds one static Container, installs the view models into it and starts
 * on LaunchView. ShowRootPage later swaps in a RootPage that is kept for reuse. The lifecycle
 * handlers track IsInBackground and pass the root page's Detail to BaseMITANORViewModel. The two
 * search-view flags let one sleep or resume pass without that handling.
 */
using LightIoC;
using MITANOR.Installers;
using MITANOR.Mvvm;
using MITANOR.Models;
using MITANOR.ViewModels;
using MITANOR.Views;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace MITANOR
{
	public class App : Xamarin.Forms.Application
	{
		public static Container Container { get; set; }

		public static App Instance { get; private set; }

		public bool IsInBackground { get; private set; }

		public bool ComingFromSearchView { get; set; }

		public bool ComingToSearchView { get; set; }

		private RootPage rootPage;

		public App()
		{
			Initialize();
		}

		/// <summary>
		/// A non-null app passes on its root page and background state. Container is static, so the
		/// one it built stays in use.
		/// </summary>
		public App(App app)
		{
			if (app == null)
			{
				Initialize();
			}
			else
			{
				Instance = this;
				rootPage = app.rootPage;
				IsInBackground = app.IsInBackground;
			}

			MainPage = new LaunchView(this);
		}

		private void Initialize()
		{
			Container = new Container();

			Instance = this;

			new ViewModelInstaller().Install(Container);
		}

		public void ShowRootPage()
		{
			// Go back to the root page
			MainPage = rootPage ?? (rootPage = new RootPage());
		}

		/// <summary>
		/// Returns true only when more than one modal page is stacked, after popping the top one
		/// without animation and raising the back-button event.
		/// </summary>
		public bool HomeButtonClicked()
		{
			// Close any dialogues which may be open
			if (this.MainPage.Navigation.ModalStack.Count > 1)
			{
				this.MainPage.Navigation.PopModalAsync(false);
				this.MainPage.SendBackButtonPressed();
				return true;
			}
			else
				return false;
		}

		protected override void OnStart()
		{
			IsInBackground = false;
			BaseMITANORViewModel.SetPagesToUpdate(rootPage != null
											   ? rootPage.Detail
											   : null);
		}

		protected override void OnSleep()
		{
			// Each flag consumes exactly one sleep or resume and then clears itself.
			if (ComingToSearchView)
			{
				ComingToSearchView = false;
				return;
			}

			IsInBackground = true;
		}

		protected override void OnResume()
		{

			if (ComingFromSearchView)
			{
				ComingFromSearchView = false;
				return;
			}

			// A normal resume refreshes the pages to update and restarts the UI at LaunchView.
			IsInBackground = false;
			BaseMITANORViewModel.SetPagesToUpdate(rootPage != null
											   ? rootPage.Detail
											   : null);
			MainPage = new LaunchView(this);
		}
	}

	public static class Extensions
	{
		/// <summary>
		/// A missing key yields default(TValue), e.g. 0 for int values or null for references.
		/// </summary>
		public static TValue GetValueOrDefault<TKey, TValue>(this System.Collections.Generic.IDictionary<TKey, TValue> dictionary, TKey key)
		{
			TValue value = default(TValue);
			dictionary.TryGetValue(key, out value);
			return value;
		}
	}

	static class MemoryManager
	{
		public static Task WaitForMemoryRelease()
		{
			return null;
		}
	}
}
