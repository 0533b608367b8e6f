// Stand-in for the Google Play services map bindings: Android.Gms.Maps (MapFragment, GoogleMap with its
// camera, UiSettings, info window adapter and click listener, CameraUpdateFactory) and Android.Gms.Maps.Model
// (Marker, MarkerOptions, LatLng, LatLngBounds, BitmapDescriptorFactory, CameraPosition). It draws nothing:
// the map is its pins, its camera and the info window open on it.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Views;

namespace Android.Gms.Maps
{
	public class MapFragment : Android.App.Fragment
	{
		GoogleMap map;
		public GoogleMap Map { get { return map ?? (map = new GoogleMap()); } }
	}

	/// <summary>The fragment's view in the tree.</summary>
	internal sealed class MapSurface : Android.Widget.FrameLayout
	{
		internal readonly MapFragment Fragment;
		internal MapSurface(Context context, MapFragment fragment) : base(context) { Fragment = fragment; }
	}

	public sealed class UiSettings : Java.Lang.Object
	{
		public bool ZoomControlsEnabled { get; set; } = true;
	}

	public sealed class CameraUpdate : Java.Lang.Object
	{
		internal LatLng Target;
		internal float? Zoom;
	}

	public static class CameraUpdateFactory
	{
		public static CameraUpdate NewLatLng(LatLng latLng) { return new CameraUpdate { Target = latLng }; }
		public static CameraUpdate ZoomTo(float zoom) { return new CameraUpdate { Zoom = zoom }; }

		public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int width, int height, int padding)
		{
			// Width, height and padding are ignored and the zoom is left as it is; the real
			// factory also picks the zoom that fits the bounds into that many pixels.
			return new CameraUpdate { Target = bounds.Center };
		}
	}

	public sealed class GoogleMap : Java.Lang.Object
	{
		internal readonly List<Marker> Markers = new List<Marker>();
		internal LatLng Target = new LatLng(0, 0);
		internal float Zoom = 2;
		int next;
		IInfoWindowAdapter adapter;
		IOnInfoWindowClickListener windowClick;
		/// <summary>The marker whose info window is open, and the view the adapter made for it (null: the default window).</summary>
		internal Marker Window;
		internal View WindowView;

		public UiSettings UiSettings { get; } = new UiSettings();
		public CameraPosition CameraPosition { get { return new CameraPosition(Target, Zoom); } }

		static void OnMain()
		{
			if (!Android.OS.Looper.IsMain)
				throw new Java.Lang.RuntimeException("Not on the main thread");
		}

		public Marker AddMarker(MarkerOptions options)
		{
			OnMain();
			var marker = new Marker("m" + next++, options);
			Markers.Add(marker);
			return marker;
		}

		public void Clear()
		{
			OnMain();
			Markers.Clear();
			Window = null;
		}

		public void MoveCamera(CameraUpdate update)
		{
			OnMain();
			Target = update.Target ?? Target;
			Zoom = update.Zoom ?? Zoom;
		}

		/// <summary>
		/// Moves the camera at once, unlike the real map, which animates it there over time.
		/// </summary>
		public void AnimateCamera(CameraUpdate update) { MoveCamera(update); }

		public void SetInfoWindowAdapter(IInfoWindowAdapter adapter) { this.adapter = adapter; }
		public void SetOnInfoWindowClickListener(IOnInfoWindowClickListener listener) { windowClick = listener; }

		/// <summary>A tap on a pin: as by default, the camera centres on it and its info window opens.</summary>
		internal void TapMarker(Marker marker)
		{
			MoveCamera(CameraUpdateFactory.NewLatLng(marker.Position));
			Window = marker;
			WindowView = adapter?.GetInfoWindow(marker) ?? adapter?.GetInfoContents(marker);
		}

		internal void TapWindow()
		{
			if (Window == null)
				throw new InvalidOperationException("No info window is open on the map");
			windowClick?.OnInfoWindowClick(Window);
		}

		public interface IInfoWindowAdapter
		{
			View GetInfoContents(Marker marker);
			View GetInfoWindow(Marker marker);
		}

		public interface IOnInfoWindowClickListener
		{
			void OnInfoWindowClick(Marker marker);
		}
	}
}

namespace Android.Gms.Maps.Model
{
	public sealed class LatLng : Java.Lang.Object
	{
		public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
		public double Latitude { get; }
		public double Longitude { get; }
		/// <summary>
		/// Prints "lat,lng" to at most five decimals, while the real LatLng prints "lat/lng:
		/// (lat,lng)".
		/// </summary>
		public override string ToString() { return FormattableString.Invariant($"{Latitude:0.#####},{Longitude:0.#####}"); }
	}

	public sealed class LatLngBounds : Java.Lang.Object
	{
		public LatLngBounds(LatLng southwest, LatLng northeast) { Southwest = southwest; Northeast = northeast; }
		public LatLng Southwest { get; }
		public LatLng Northeast { get; }
		/// <summary>
		/// A plain mean of the two corners; the real bounds allow for the antimeridian when the
		/// southwest longitude lies east of the northeast one.
		/// </summary>
		public LatLng Center { get { return new LatLng((Southwest.Latitude + Northeast.Latitude) / 2, (Southwest.Longitude + Northeast.Longitude) / 2); } }
	}

	public sealed class CameraPosition : Java.Lang.Object
	{
		internal CameraPosition(LatLng target, float zoom) { Target = target; Zoom = zoom; }
		public LatLng Target { get; }
		public float Zoom { get; }
	}

	public sealed class BitmapDescriptor : Java.Lang.Object
	{
		internal string Name;
	}

	public static class BitmapDescriptorFactory
	{
		public static BitmapDescriptor FromResource(int resourceId)
		{
			return new BitmapDescriptor { Name = Android.Graphics.Drawables.Drawable.FromResource(resourceId).Name };
		}
	}

	public sealed class MarkerOptions : Java.Lang.Object
	{
		public LatLng Position { get; private set; }
		public string Title { get; private set; }
		internal BitmapDescriptor Icon;

		public MarkerOptions SetPosition(LatLng latlng) { Position = latlng; return this; }
		public MarkerOptions SetTitle(string title) { Title = title; return this; }
		public MarkerOptions InvokeIcon(BitmapDescriptor icon) { Icon = icon; return this; }
	}

	public sealed class Marker : Java.Lang.Object
	{
		internal Marker(string id, MarkerOptions options) { Id = id; Position = options.Position; Title = options.Title; Icon = options.Icon?.Name; }
		public string Id { get; }
		public LatLng Position { get; }
		public string Title { get; }
		public bool Visible { get; set; } = true;
		internal readonly string Icon;
	}
}
