/*
 * Page renderer that, once attached to a Forms page, launches the native activity A from its own
 * context.
 */
using Android.App;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Privoto.Xamarin.Android
{
    public abstract class BasePageRenderer<A> : PageRenderer where A : BaseActivity
    {
        public BasePageRenderer() : base(null)
        {

        }

        public BasePageRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);

            // Detaching a page starts nothing, while each attach to a new page starts the activity
            // again.
            if (e.NewElement == null)
                return;

            StartActivity();
        }

        protected virtual void StartActivity()
        {
            // The renderer's Context must be an Activity.
            var activity = (Context as Activity);
            activity.StartActivity(new Intent(activity, typeof(A)));
        }
    }
}
