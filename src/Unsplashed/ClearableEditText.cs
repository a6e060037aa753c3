/*
 * An EditText that shows a clear icon at its right edge while it has focus and holds text, and
 * empties the text when that icon is tapped. TextWatcherAdapter forwards each text change, with
 * the full current text, to ClearableEditText.OnTextChanged, which toggles the icon. Focus changes
 * toggle it too. The icon sits in the right compound-drawable slot, so it counts as visible when
 * slot 2 is non-null. It is changed through SetCompoundDrawables, which the class overrides to
 * reload the icon.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Console = System.Console;

namespace Unsplashed
{
	/// <summary>
	/// Bridges Android's three-method text watcher to a one-method listener. Only OnTextChanged is
	/// forwarded; the before and after callbacks do nothing.
	/// </summary>
	public class TextWatcherAdapter : Java.Lang.Object, ITextWatcher
	{
		public interface ITextWatcherListener
		{
			void OnTextChanged(EditText view, string text);
		}

		private readonly EditText view;
		private readonly ITextWatcherListener listener;

		public TextWatcherAdapter(EditText editText, ITextWatcherListener listener)
		{
			view = editText;
			this.listener = listener;
		}

		public void OnTextChanged(ICharSequence s, int start, int before, int count)
		{
			listener.OnTextChanged(view, s.ToString());
		}

		public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
		{
		}

		public void AfterTextChanged(IEditable s)
		{
		}
	}
	[global::Android.Runtime.Register("unsplashed.ClearableEditText")]
	public class ClearableEditText : EditText, TextWatcherAdapter.ITextWatcherListener
	{
		Drawable clearIcon;

		public ClearableEditText(Context context) : base(context)
		{
			Init();
		}

		public ClearableEditText(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Init();
		}

		public ClearableEditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Init();
		}

		public ClearableEditText(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			Init();
		}

		/// <summary>
		/// Changes made while unfocused are ignored here because the focus handler sets the icon
		/// state when focus arrives.
		/// </summary>
		public void OnTextChanged(EditText view, string text)
		{
			if (IsFocused)
			{
				SetClearIconVisible(!string.IsNullOrEmpty(text));
			}
		}

		/// <summary>
		/// Every call, including those made by SetClearIconVisible, reloads clearIcon and may raise
		/// the minimum height, so clearIcon is a fresh drawable after each toggle.
		/// </summary>
		public override void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom)
		{
			base.SetCompoundDrawables(left, top, right, bottom);

			InitIcon();
		}

		private void Init()
		{
			FocusChange += ClearableEditText_FocusChange;
			Touch += ClearableEditText_Touch;
			AddTextChangedListener(new TextWatcherAdapter(this, this));
			InitIcon();
			SetClearIconVisible(false);
		}

		/// <summary>
		/// The hit area runs from Width - PaddingRight - icon width to the right edge, over the
		/// full view height; for example, Width 400, PaddingRight 16 and a 48-pixel icon give x
		/// from 336 to 400. Every event in that area is consumed so that the Up event arrives, but
		/// only Up clears the text. Touches elsewhere stay unhandled so normal editing works.
		/// </summary>
		private void ClearableEditText_Touch(object sender, TouchEventArgs e)
		{
			if (GetCompoundDrawables()[2] != null)
			{
				var tappedX = (int)e.Event.GetX();
				var tappedY = (int)e.Event.GetY();
				var x = Width - PaddingRight - clearIcon.IntrinsicWidth;
				if (tappedX >= x && tappedX <= Width
															&& tappedY >= 0 && tappedY <= (Bottom - Top))
				{
					if (e.Event.Action == MotionEventActions.Up)
					{
						// Clearing fires the text watcher, which hides the icon again because the
						// text is now empty.
						Text = string.Empty;
					}
					e.Handled = true;
					return;
				}
			}
			e.Handled = false;
		}

		private void ClearableEditText_FocusChange(object sender, FocusChangeEventArgs e)
		{
			if (e.HasFocus)
			{
				SetClearIconVisible(!string.IsNullOrEmpty(Text));
			}
			else
			{
				SetClearIconVisible(false);
			}
		}

		private void InitIcon()
		{
			clearIcon = Resources.GetDrawable(Resource.Drawable.abc_ic_clear_material, Context.Theme);
			clearIcon.SetBounds(0, 0, clearIcon.IntrinsicWidth, clearIcon.IntrinsicHeight);
			// The minimum height is raised to fit the icon plus vertical padding whenever the
			// suggested minimum is smaller.
			int height = PaddingTop + clearIcon.IntrinsicHeight + PaddingBottom;
			if (SuggestedMinimumHeight < height)
			{
				SetMinimumHeight(height);
			}
		}

		protected void SetClearIconVisible(bool visible)
		{
			var drawables = GetCompoundDrawables();
			// Visibility depends only on whether the right slot holds any drawable, not on
			// identity with clearIcon, because clearIcon is replaced on each SetCompoundDrawables
			// call.
			var wasVisible = (GetCompoundDrawables()[2] != null);
			// The other three slots pass through unchanged. The set is skipped when the state
			// already matches, which avoids a needless icon reload.
			if (visible != wasVisible)
			{
				SetCompoundDrawables(drawables[0], drawables[1], visible ? clearIcon : null, drawables[3]);
			}
		}
    }
}
