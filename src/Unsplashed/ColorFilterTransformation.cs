/*
 * Tints a bitmap for Glide by drawing it into a pooled bitmap of the same size through a SrcAtop
 * colour filter. The colour covers only the visible pixels, keeps each pixel's alpha, and blends
 * in according to its own alpha.
 */
using Android.Graphics;
using Bumptech.Glide.Load.Engine.BitmapRecycle;
using Bumptech.Glide.Load.Resource.Bitmap;
using Java.Security;

namespace Unsplashed
{
    public class ColorFilterTransformation : BitmapTransformation
    {
        /// <summary>
        /// Packed ARGB int that is converted to a Color when the filter is built.
        /// </summary>
        private int color;

        public ColorFilterTransformation(int color)
        {
            this.color = color;
        }

        public override void UpdateDiskCacheKey(MessageDigest p0)
        {
            // Nothing
        }

        protected override Bitmap Transform(IBitmapPool pool, Bitmap toTransform, int outWidth, int outHeight)
        {
            int width = toTransform.Width;
            int height = toTransform.Height;
            // When the source reports no config, ARGB_8888 is used.
            Bitmap.Config config = toTransform.GetConfig() ?? Bitmap.Config.Argb8888;
            Bitmap bitmap = pool.Get(width, height, config);

            var canvas = new Canvas(bitmap);
            var paint = new Paint { AntiAlias = true };
            paint.SetColorFilter(new PorterDuffColorFilter(new Color(color), PorterDuff.Mode.SrcAtop));
            canvas.DrawBitmap(toTransform, 0, 0, paint);

            return bitmap;
        }
    }
}
