// Stand-in for Android.Views, Android.Widget, Android.Text, Android.Util and Android.Graphics.Drawables: the
// views that the app's layout holds, with focus, clicks, touches and text watchers. Every view is 1000x120 px.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Gone = 8 }

	public enum MotionEventActions { Down = 0, Up = 1 }

	public class MotionEvent : Java.Lang.Object
	{
		readonly float x, y;
		internal MotionEvent(MotionEventActions action, float x, float y) { Action = action; this.x = x; this.y = y; }
		public MotionEventActions Action { get; }
		public float GetX() => x;
		public float GetY() => y;
	}

	public class View : Java.Lang.Object
	{
		internal static View Focused;
		internal string Name;
		IOnClickListener onClick;
		int minimumHeight;

		public View(Context context) { Context = context; }
		public View(Context context, IAttributeSet attrs) : this(context) { }
		public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }
		public View(IntPtr javaReference, JniHandleOwnership transfer) { }

		public interface IOnClickListener
		{
			void OnClick(View v);
		}

		public class FocusChangeEventArgs : EventArgs
		{
			internal FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
			public bool HasFocus { get; }
		}

		public class TouchEventArgs : EventArgs
		{
			internal TouchEventArgs(MotionEvent e) { Event = e; }
			public MotionEvent Event { get; }
			public bool Handled { get; set; }
		}

		public event EventHandler<FocusChangeEventArgs> FocusChange;
		public event EventHandler<TouchEventArgs> Touch;

		public Context Context { get; }
		public Resources Resources => Context.Resources;
		public int Id { get; set; }
		public ViewStates Visibility { get; set; }
		public bool IsFocused => Focused == this;
		public int Width => 1000;
		public int Top => 0;
		public int Bottom => 120;
		public int PaddingTop => 0;
		public int PaddingBottom => 0;
		public int PaddingRight => 0;
		protected int SuggestedMinimumHeight => minimumHeight;

		public void SetMinimumHeight(int minHeight) => minimumHeight = minHeight;
		public void SetOnClickListener(IOnClickListener l) => onClick = l;

		internal virtual void Inflated(string text, string[] entries) { }

		internal void RequestFocus()
		{
			if (Focused == this) return;
			var previous = Focused;
			Focused = this;
			previous?.FocusChange?.Invoke(previous, new FocusChangeEventArgs(false));
			FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
		}

		/// <summary>A click: focus moves to the view, then its listener runs.</summary>
		internal virtual void Tap()
		{
			RequestFocus();
			onClick?.OnClick(this);
		}

		/// <summary>A finger down and up at x,y; a touch that no handler takes focuses the view.</summary>
		internal void TouchAt(float x, float y)
		{
			foreach (var action in new[] { MotionEventActions.Down, MotionEventActions.Up })
			{
				var args = new TouchEventArgs(new MotionEvent(action, x, y));
				Touch?.Invoke(this, args);
				if (!args.Handled) RequestFocus();
			}
		}
	}
}

namespace Android.Util
{
	public interface IAttributeSet { }
}

namespace Android.Text
{
	public interface IEditable { }

	public interface ITextWatcher
	{
		void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
		void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
		void AfterTextChanged(IEditable s);
	}
}

namespace Android.Graphics.Drawables
{
	/// <summary>The library's icons are 48x48 px; Name is the resource's.</summary>
	public class Drawable : Java.Lang.Object
	{
		internal string Name;
		public int IntrinsicWidth => 48;
		public int IntrinsicHeight => 48;
		/// <summary>
		/// Ignores the bounds, which Android's Drawable keeps and draws within.
		/// </summary>
		public void SetBounds(int left, int top, int right, int bottom) { }
	}
}

namespace Android.Widget
{
	using Android.Views;

	public class TextView : View
	{
		readonly List<ITextWatcher> watchers = new List<ITextWatcher>();
		readonly Drawable[] drawables = new Drawable[4];
		string text = string.Empty;

		public TextView(Context context) : base(context) { }
		public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		public TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public string Text
		{
			get => text;
			// Only OnTextChanged runs, reporting the whole text replaced from 0; Android also
			// calls BeforeTextChanged and AfterTextChanged around it.
			set
			{
				var old = text;
				text = value ?? string.Empty;
				if (old != text)
					foreach (var watcher in watchers)
						watcher.OnTextChanged(new Java.Lang.CharSequence(text), 0, old.Length, text.Length);
			}
		}

		public void AddTextChangedListener(ITextWatcher watcher) => watchers.Add(watcher);
		public Drawable[] GetCompoundDrawables() => (Drawable[])drawables.Clone();

		public virtual void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom)
		{
			drawables[0] = left; drawables[1] = top; drawables[2] = right; drawables[3] = bottom;
		}

		internal override void Inflated(string text, string[] entries) => Text = text;
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context) { }
		public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		public EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { }
	}

	public class CompoundButton : Button
	{
		bool isChecked;
		public CompoundButton(Context context) : base(context) { }

		public class CheckedChangeEventArgs : EventArgs
		{
			internal CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
			public bool IsChecked { get; }
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public bool Checked
		{
			get => isChecked;
			set
			{
				if (isChecked == value) return;
				isChecked = value;
				CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
			}
		}

		internal override void Tap()
		{
			Checked = !Checked;
			base.Tap();
		}
	}

	public class Switch : CompoundButton
	{
		public Switch(Context context) : base(context) { }
	}

	public class ImageView : View
	{
		internal Android.Net.Uri Uri;
		public ImageView(Context context) : base(context) { }
		public void SetImageURI(Android.Net.Uri uri) => Uri = uri;
	}

	public class Spinner : View
	{
		internal string[] Entries;
		public Spinner(Context context) : base(context) { }

		public class ItemSelectedEventArgs : EventArgs
		{
			internal ItemSelectedEventArgs(int position) { Position = position; }
			public int Position { get; }
		}

		public event EventHandler<ItemSelectedEventArgs> ItemSelected;
		internal int SelectedItemPosition;

		/// <summary>
		/// Raises no ItemSelected, while Android's Spinner also calls its listener after a
		/// selection changed in code.
		/// </summary>
		public void SetSelection(int position) => SelectedItemPosition = position;

		/// <summary>The user picks an item.</summary>
		internal void Select(int position)
		{
			SetSelection(position);
			ItemSelected?.Invoke(this, new ItemSelectedEventArgs(position));
		}

		internal override void Inflated(string text, string[] entries) => Entries = entries;
	}
}
