/*
 * Blurs a bitmap for Glide in two stages. First it draws the source, scaled down by the sampling
 * factor, into a pooled ARGB_8888 bitmap. Then RenderScript's intrinsic blur runs over that bitmap
 * and writes the result back into it with the set radius. The returned bitmap keeps the reduced
 * size. All RenderScript objects created during the blur are destroyed in the finally block,
 * whether or not the blur succeeded.
 */
using Android.Graphics;
using Android.Renderscripts;
using Bumptech.Glide.Load.Engine.BitmapRecycle;
using Bumptech.Glide.Load.Resource.Bitmap;
using Java.Security;

namespace Unsplashed
{
    public class BlurTransformation : BitmapTransformation
    {
        /// <summary>
        /// Default radius, and the upper bound that ScriptIntrinsicBlur accepts.
        /// </summary>
        private static int MAX_RADIUS = 25;
        /// <summary>
        /// A sampling of 1 keeps the source at full size.
        /// </summary>
        private static int DEFAULT_DOWN_SAMPLING = 1;

        private int radius;
        private int sampling;

        /** For easy creating */
        public BlurTransformation() : this(MAX_RADIUS, DEFAULT_DOWN_SAMPLING)
        {
            // Nothing
        }

        /** For easy creating */
        public BlurTransformation(int radius) : this(radius, DEFAULT_DOWN_SAMPLING)
        {
            // Nothing
        }

        /**
         * @param radius Max 25
         * @param sampling Sampling rate
         */
        public BlurTransformation(int radius, int sampling)
        {
            this.radius = radius;
            this.sampling = sampling;
        }

        public override void UpdateDiskCacheKey(MessageDigest p0)
        {
            // Nothing
        }

        protected override Bitmap Transform(IBitmapPool pool, Bitmap toTransform, int outWidth, int outHeight)
        {
            int width = toTransform.Width;
            int height = toTransform.Height;
            // Integer division: a 1000x750 source with sampling 4 gives 250x187, and sampling must
            // not be zero.
            int scaledWidth = width / sampling;
            int scaledHeight = height / sampling;

            /* Must use Config.ARGB_8888 to be compatible with RenderScript. */
            Bitmap bitmap = pool.Get(scaledWidth, scaledHeight, Bitmap.Config.Argb8888);

            var canvas = new Canvas(bitmap);
            // Scaling the canvas by 1/sampling shrinks the full-size source to fit the smaller
            // bitmap, and FilterBitmap smooths that downscale.
            canvas.Scale(1 / (float)sampling, 1 / (float)sampling);
            var paint = new Paint { Flags = PaintFlags.FilterBitmap };
            canvas.DrawBitmap(toTransform, 0, 0, paint);

            RenderScript rs = null;
            Allocation overlayAlloc = null;
            Allocation blurredAlloc = null;
            ScriptIntrinsicBlur blur = null;
            try
            {
                rs = RenderScript.Create(Android.App.Application.Context);
                rs.MessageHandler = new RenderScript.RSMessageHandler();
                // The allocation is backed by the pooled bitmap, and U8_4 below matches its four
                // 8-bit channels.
                overlayAlloc = Allocation.CreateFromBitmap(rs, bitmap, Allocation.MipmapControl.MipmapNone, AllocationUsage.Script);
                blurredAlloc = Allocation.CreateTyped(rs, overlayAlloc.Type);
                blur = ScriptIntrinsicBlur.Create(rs, Element.U8_4(rs));
                blur.SetInput(overlayAlloc);
                blur.SetRadius(radius);
                blur.ForEach(blurredAlloc);
                // Copies the blurred pixels back into the same pooled bitmap, so no second bitmap
                // is needed.
                blurredAlloc.CopyTo(bitmap);
            }
            catch (RSRuntimeException)
            {
                // Nothing
            }
            finally
            {
                // Each object is checked for null because an exception can stop creation partway
                // through.
                if (rs != null)
                {
                    rs.Destroy();
                }
                if (overlayAlloc != null)
                {
                    overlayAlloc.Destroy();
                }
                if (blurredAlloc != null)
                {
                    blurredAlloc.Destroy();
                }
                if (blur != null)
                {
                    blur.Destroy();
                }
            }

            // If a RSRuntimeException was caught, this is the downscaled bitmap without any blur.
            return bitmap;
        }
    }
}
