/*
 * Extension methods that set an ImageView's picture from an asset file: at natural size, scaled
 * from a size in dp, or from a folder picked by the screen density. Each public setter checks its
 * arguments before opening the asset.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;

namespace Blendwerk
{
	public static class ImageViewExtensions
	{
		static Drawable GetDrawableFromAsset (Context context, string assetFileName)
		{
			using (var stream = context.Assets.Open (assetFileName, Android.Content.Res.Access.Streaming)) {
				return Drawable.CreateFromStream (stream, null);
			}
		}

		static void CheckSelfAndFileName (ImageView self, string assetFileName)
		{
			if (self == null) {
				throw new ArgumentNullException ("self");
			}

			if (assetFileName == null) {
				throw new ArgumentNullException ("assetFileName");
			}

			if (string.IsNullOrWhiteSpace (assetFileName)) {
				throw new ArgumentException ("Cannot be empty", "assetFileName");
			}
		}

		public static void SetImageFromAsset (this ImageView self, string assetFileName)
		{
			CheckSelfAndFileName (self, assetFileName);

			self.SetImageDrawable (GetDrawableFromAsset (self.Context, assetFileName));
		}

		public static void SetImageFromAsset (this ImageView self, string assetFileName, int size)
		{
			CheckSelfAndFileName (self, assetFileName);
			SetImageFromAsset (self, assetFileName, size, size);
		}

		public static void SetImageFromAsset (this ImageView self, string assetFileName, int width, int height)
		{
			CheckSelfAndFileName (self, assetFileName);

			// Sizes are in dp. At density 2.0, 48 becomes 96 pixels; at 1.5, 25 becomes 37 because
			// the cast truncates 37.5.
			float scale = self.Context.Resources.DisplayMetrics.Density;

			width = (int)(scale * width);
			height = (int)(scale * height);

			Drawable d = GetDrawableFromAsset (self.Context, assetFileName);
			// The asset must decode to a BitmapDrawable, or this cast throws.
			Bitmap bitmap = ((BitmapDrawable)d).Bitmap;
			d = new BitmapDrawable (self.Context.Resources, Bitmap.CreateScaledBitmap (bitmap, width, height, true));

			self.SetImageDrawable (d);
		}

		public static string GetDensityName (this Context context)
		{
			float density = context.Resources.DisplayMetrics.Density;

			// Thresholds follow the Android density buckets: 2.625 gives xhdpi and 0.75 gives
			// ldpi.
			if (density >= 3.0) {
				return "xxhdpi";
			}

			if (density >= 2.0) {
				return "xhdpi";
			}

			if (density >= 1.5) {
				return "hdpi";
			}

			if (density >= 1.0) {
				return "mdpi";
			}

			return "ldpi";
		}

		public static void SetDeviceImageFromAsset (this ImageView self, string assetFileName)
		{
			CheckSelfAndFileName (self, assetFileName);

			string suffix = GetDensityName (self.Context);

			// Only the /Images/ segment is renamed, so on an xhdpi screen Data/Images/a.png
			// becomes Data/xhdpi-Images/a.png. A name without that segment is opened unchanged.
			assetFileName = assetFileName.Replace ("/Images/", string.Format ("/{0}-Images/", suffix));

			// Any failure, such as a file missing from the density folder, is swallowed and leaves
			// the current image in place.
			try {
				using (var stream = self.Context.Assets.Open (assetFileName, Android.Content.Res.Access.Streaming))
				using (var bitmap = BitmapFactory.DecodeStream (stream)) {
					// A density of 0 is Android's "none" value, so the bitmap is not rescaled for
					// the screen density when drawn.
					bitmap.Density = 0;
					self.SetImageDrawable (new BitmapDrawable (self.Context.Resources, bitmap));
				}
			} catch {
			}
		}
	}
}
