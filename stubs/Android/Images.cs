// Stand-in for the UrlImageViewHelper component: ImageView.SetUrlDrawable shows the placeholder, downloads
// the picture in the background (through the process's proxy, counted as work in flight) and shows it once
// it decodes; a failed download or decode keeps the placeholder.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Android.OS;
using Android.Widget;

namespace UrlImageViewHelper
{
	public static class UrlImages
	{
		public static void SetUrlDrawable(this ImageView imageView, string url, int defaultResource)
		{
			imageView.SetImageResource(defaultResource);
			if (string.IsNullOrEmpty(url))
				return;
			imageView.Url = url;
			Looper.Busy(1);
			Task.Run(async () =>
			{
				try
				{
					if (!Android.Net.ConnectivityManager.On)
						return;
					byte[] bytes;
					using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) })
						bytes = await client.GetByteArrayAsync(url);
					var bitmap = Android.Graphics.BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
					if (bitmap != null)
						Looper.Post(() =>
						{
							if (imageView.Url != url)
								return;
							imageView.SetImageBitmap(bitmap);
							imageView.Drawable.Name = url;
						});
				}
				catch (Exception)
				{
				}
				finally
				{
					Looper.Busy(-1);
				}
			});
		}
	}
}
