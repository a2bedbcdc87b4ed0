// Stand-in for Android: Android.Graphics. Pixels are not decoded here: a bitmap is the size and
// density that its PNG header gives.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;
using Android.Content.Res;

namespace Android.Graphics
{
	public struct Color
	{
	}

	public class Bitmap : IDisposable
	{
		internal Bitmap (int width, int height, int density)
		{
			Width = width;
			Height = height;
			Density = density;
		}

		public int Width { get; }
		public int Height { get; }
		public int Density { get; set; }

		public static Bitmap CreateScaledBitmap (Bitmap src, int dstWidth, int dstHeight, bool filter)
		{
			return new Bitmap (dstWidth, dstHeight, src.Density);
		}

		public void Dispose ()
		{
		}
	}

	public static class BitmapFactory
	{
		static readonly byte [] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

		/// <summary>
		/// The size from the IHDR chunk, the density from pHYs (160 dpi without one); null for
		/// anything that is not a PNG.
		/// </summary>
		public static Bitmap DecodeStream (Stream stream)
		{
			var reader = new BinaryReader (stream);
			if (!reader.ReadBytes (8).AsSpan ().SequenceEqual (signature)) {
				return null;
			}
			int width = 0, height = 0, density = 160;
			while (true) {
				int length = BinaryPrimitives.ReadInt32BigEndian (reader.ReadBytes (4));
				var type = Encoding.ASCII.GetString (reader.ReadBytes (4));
				var data = reader.ReadBytes (length);
				reader.ReadBytes (4);
				if (type == "IHDR") {
					width = BinaryPrimitives.ReadInt32BigEndian (data);
					height = BinaryPrimitives.ReadInt32BigEndian (data.AsSpan (4));
				} else if (type == "pHYs" && data [8] == 1) {
					density = (int)Math.Round (BinaryPrimitives.ReadInt32BigEndian (data) * 0.0254);
				} else if (type == "IDAT" || type == "IEND") {
					return new Bitmap (width, height, density);
				}
			}
		}
	}
}

namespace Android.Graphics.Drawables
{
	public abstract class Drawable
	{
		public static Drawable CreateFromStream (Stream stream, string srcName)
		{
			var bitmap = BitmapFactory.DecodeStream (stream);
			return bitmap == null ? null : new BitmapDrawable (null, bitmap);
		}
	}

	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable (Resources res, Bitmap bitmap)
		{
			Bitmap = bitmap;
		}

		public Bitmap Bitmap { get; }
	}
}
