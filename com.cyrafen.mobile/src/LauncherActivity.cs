using Android.App;
using Android.OS;

namespace com.cyrafen.mobile
{
	/// <summary>
	/// The launcher's entry: starts MainActivity and closes itself.
	/// </summary>
	[Activity(Label = "Cyrafen", MainLauncher = true, Theme = "@android:style/Theme.NoTitleBar")]
	public class LauncherActivity : Activity
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			StartActivity(typeof(MainActivity));
			Finish();
		}
	}
}
