/*
 * Subclasses that expose each transformation's protected Transform as a public MyTransform. Code
 * outside Glide's pipeline can then blur or tint a bitmap directly, using a bitmap pool it
 * supplies.
 */
using Android.Graphics;
using Android.Renderscripts;
using Bumptech.Glide.Load.Engine.BitmapRecycle;

namespace Unsplashed
{
    public class MyBlurTransformation : BlurTransformation
    {
        /// <summary>
        /// Passes only the radius, so the base class uses sampling 1.
        /// </summary>
        public MyBlurTransformation(int radius) : base(radius)
        {
        }

        public Bitmap MyTransform(IBitmapPool pool, Bitmap toTransform, int outWidth, int outHeight)
        {
            return base.Transform(pool, toTransform, outWidth, outHeight);
        }
    }


    public class MyColorFilterTransformation : ColorFilterTransformation
    {
        public MyColorFilterTransformation(int color) : base(color)
        {
        }

        public Bitmap MyTransform(IBitmapPool pool, Bitmap toTransform, int outWidth, int outHeight)
        {
            return base.Transform(pool, toTransform, outWidth, outHeight);
        }
    }
}
