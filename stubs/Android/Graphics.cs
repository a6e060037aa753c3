// Stand-in for Android.Graphics, Android.Renderscripts and Glide's bitmap pool and transformation:
// real pixels through SkiaSharp.
using System;
using System.Threading.Tasks;
using Android.Content;
using SkiaSharp;

namespace Android.Graphics
{
	public class Rect : Java.Lang.Object { }

	public class Bitmap : Java.Lang.Object
	{
		internal readonly SKBitmap SKBitmap;
		internal Bitmap(SKBitmap bitmap) { SKBitmap = bitmap; }

		public int Width => SKBitmap.Width;
		public int Height => SKBitmap.Height;
		/// <summary>
		/// Always Argb8888 here, whatever the bitmap was decoded as.
		/// </summary>
		public Config GetConfig() => Config.Argb8888;

		public class Config : Java.Lang.Object
		{
			public static readonly Config Argb8888 = new Config();
		}
	}

	public static class BitmapFactory
	{
		public static Task<Bitmap> DecodeFileAsync(string pathName)
			=> Task.Run(() => SKBitmap.Decode(pathName) is SKBitmap b ? new Bitmap(b) : null);
	}

	public struct Color
	{
		readonly int argb;
		public Color(int argb) { this.argb = argb; }
		public static Color Argb(int alpha, int red, int green, int blue) => new Color(alpha << 24 | red << 16 | green << 8 | blue);
		public int ToArgb() => argb;
	}

	[Flags]
	public enum PaintFlags { AntiAlias = 1, FilterBitmap = 2 }

	public class ColorFilter : Java.Lang.Object
	{
		internal SKColorFilter SKColorFilter;
	}

	public class PorterDuff : Java.Lang.Object
	{
		public class Mode : Java.Lang.Object
		{
			internal SKBlendMode BlendMode;
			public static readonly Mode SrcAtop = new Mode { BlendMode = SKBlendMode.SrcATop };
		}
	}

	public class PorterDuffColorFilter : ColorFilter
	{
		public PorterDuffColorFilter(Color color, PorterDuff.Mode mode) { SKColorFilter = SKColorFilter.CreateBlendMode((SKColor)(uint)color.ToArgb(), mode.BlendMode); }
	}

	public class Paint : Java.Lang.Object
	{
		ColorFilter colorFilter;
		public PaintFlags Flags { get; set; }
		public bool AntiAlias { get => Flags.HasFlag(PaintFlags.AntiAlias); set => Flags = value ? Flags | PaintFlags.AntiAlias : Flags & ~PaintFlags.AntiAlias; }
		public ColorFilter SetColorFilter(ColorFilter filter) => colorFilter = filter;

		internal SKPaint SKPaint() => new SKPaint { IsAntialias = AntiAlias, ColorFilter = colorFilter?.SKColorFilter };
		internal SKSamplingOptions Sampling => Flags.HasFlag(PaintFlags.FilterBitmap) ? new SKSamplingOptions(SKFilterMode.Linear) : SKSamplingOptions.Default;
	}

	public class Canvas : Java.Lang.Object
	{
		readonly SKCanvas canvas;
		public Canvas(Bitmap bitmap) { canvas = new SKCanvas(bitmap.SKBitmap); }
		public void Scale(float sx, float sy) => canvas.Scale(sx, sy);

		public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
		{
			using (var image = SKImage.FromBitmap(bitmap.SKBitmap))
			using (var skPaint = paint.SKPaint())
				canvas.DrawImage(image, left, top, paint.Sampling, skPaint);
			canvas.Flush();
		}
	}
}

namespace Android.Renderscripts
{
	using Android.Graphics;

	public class RSRuntimeException : Exception { }

	public enum AllocationUsage { Script = 1 }

	public class RenderScript : Java.Lang.Object
	{
		public class RSMessageHandler : Java.Lang.Object { }
		public RSMessageHandler MessageHandler { get; set; }
		public static RenderScript Create(Context ctx) => new RenderScript();
		public void Destroy() { }
	}

	public class Element : Java.Lang.Object
	{
		public static Element U8_4(RenderScript rs) => new Element();
	}

	public class Type : Java.Lang.Object
	{
		internal int Width, Height;
	}

	public class Allocation : Java.Lang.Object
	{
		internal SKBitmap Pixels;

		public enum MipmapControl { MipmapNone }

		public Type Type => new Type { Width = Pixels.Width, Height = Pixels.Height };
		public static Allocation CreateFromBitmap(RenderScript rs, Bitmap b, MipmapControl mips, AllocationUsage usage) => new Allocation { Pixels = b.SKBitmap.Copy() };
		public static Allocation CreateTyped(RenderScript rs, Type type) => new Allocation { Pixels = new SKBitmap(type.Width, type.Height) };
		public void CopyTo(Bitmap b) => Pixels.CopyTo(b.SKBitmap);
		public void Destroy() => Pixels.Dispose();
	}

	/// <summary>A Gaussian blur of the radius given (sigma is about half the radius), clamped at the edges.</summary>
	public class ScriptIntrinsicBlur : Java.Lang.Object
	{
		Allocation input;
		float radius = 5;

		public static ScriptIntrinsicBlur Create(RenderScript rs, Element e) => new ScriptIntrinsicBlur();
		public void SetInput(Allocation ain) => input = ain;
		/// <summary>
		/// Any radius is accepted here; Android throws RSIllegalArgumentException outside the range
		/// from just above 0 to 25.
		/// </summary>
		public void SetRadius(float radius) => this.radius = radius;
		public void Destroy() { }

		public void ForEach(Allocation aout)
		{
			using var canvas = new SKCanvas(aout.Pixels);
			using var paint = new SKPaint { ImageFilter = SKImageFilter.CreateBlur(radius / 2, radius / 2, SKShaderTileMode.Clamp) };
			using var image = SKImage.FromBitmap(input.Pixels);
			canvas.DrawImage(image, 0, 0, paint);
		}
	}
}

namespace Bumptech.Glide
{
	using Bumptech.Glide.Load.Engine.BitmapRecycle;

	public class Glide : Java.Lang.Object
	{
		/// <summary>
		/// Returns a new Glide each call, whereas Glide.Get returns one shared instance.
		/// </summary>
		public static Glide Get(Context context) => new Glide();
		public IBitmapPool BitmapPool { get; } = new Pool();

		class Pool : IBitmapPool
		{
			/// <summary>
			/// Always allocates a fresh transparent bitmap and never reuses one, unlike Glide's
			/// recycling pool.
			/// </summary>
			public global::Android.Graphics.Bitmap Get(int width, int height, global::Android.Graphics.Bitmap.Config config)
			{
				var bitmap = new SKBitmap(width, height);
				bitmap.Erase(SKColors.Transparent);
				return new global::Android.Graphics.Bitmap(bitmap);
			}
		}
	}
}

namespace Bumptech.Glide.Load.Engine.BitmapRecycle
{
	public interface IBitmapPool
	{
		global::Android.Graphics.Bitmap Get(int width, int height, global::Android.Graphics.Bitmap.Config config);
	}
}

namespace Bumptech.Glide.Load.Resource.Bitmap
{
	using Bumptech.Glide.Load.Engine.BitmapRecycle;

	public abstract class BitmapTransformation : Java.Lang.Object
	{
		public abstract void UpdateDiskCacheKey(Java.Security.MessageDigest messageDigest);
		protected abstract global::Android.Graphics.Bitmap Transform(IBitmapPool pool, global::Android.Graphics.Bitmap toTransform, int outWidth, int outHeight);
	}
}
