using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace FlyOutMenu
{
	/// <summary>
	/// Holds the menu (first child) under the content (second child). Opening slides the content
	/// right by the menu's width and shows the menu; closing slides it back.
	/// </summary>
	public class FlyOutContainer : FrameLayout
	{
		const int MenuWidth = 250;
		bool opened;

		public FlyOutContainer (Context context, IAttributeSet attrs) : base (context, attrs)
		{
		}

		public bool AnimatedOpened {
			get { return opened; }
			set {
				opened = value;
				GetChildAt (0).Visibility = opened ? ViewStates.Visible : ViewStates.Invisible;
				GetChildAt (1).TranslationX = opened ? Context.ToPixels (MenuWidth) : 0;
			}
		}
	}
}
