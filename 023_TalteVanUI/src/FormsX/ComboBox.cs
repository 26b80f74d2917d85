/*
 * A left/right selector control driven by a keypad. It holds two parallel arrays, one of display
 * strings and one of keys, and a single selected index shared by both. Every constructor funnels
 * into the one taking a frame, display values and keys, and the enum-based ones fill both arrays
 * from the values of T. Releasing an arrow key steps the index with wraparound. All changes go
 * through SelectedIndex, which clears the error, requests a redraw and raises ValueChanged, and
 * RenderToGraphics draws the label, the current value and the pressed-arrow state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using SDF = System.Drawing.Font;
using SDFS = System.Drawing.FontStyle;
using SDSB = System.Drawing.SolidBrush;

using TalteVan.Framework.Device;
using TalteVan.Framework.Utilities;
using TalteVan.Globals;

namespace TalteVan.UI.FormsX
{
	public class ComboBox<T> : ControlWithLabel, IContainsEditable
	{
		private string _label;
		private readonly string[] _displayValues;
		private readonly T[] _keys;
		private int _selectedIndex;
		private bool _isFocused;

		private bool _isLeftButtonPressed;
		private bool _isRightButtonPressed;

		public event EventHandler ValueChanged;
		public event EventHandler SelectButtonPressed;
		public event EventHandler BackspaceButtonPressed;

		public ComboBox(
			string label, int centerY,
			ControlWithLabelConfiguration labelConfiguration,
			EventHandler click)

			: this(
			label, GetFrame(centerY, labelConfiguration), labelConfiguration,
			GlobalUtilities.EnumGetValues<T>().Select(v => UI.Tools.EnumTranslator.Translate(v)),
			GlobalUtilities.EnumGetValues<T>(),
			click)
		{
		}

		/// <summary>
		/// Here the keys are the display strings themselves, so T must be castable from string;
		/// otherwise the cast fails with InvalidCastException when the main constructor calls
		/// ToArray.
		/// </summary>
		public ComboBox(
			string label, int centerY,
			ControlWithLabelConfiguration labelConfiguration,
			IEnumerable<string> displayValues,
			EventHandler click)

			: this(
			label, GetFrame(centerY, labelConfiguration), labelConfiguration,
			displayValues, displayValues.Cast<T>(),
			click)
		{
		}

		/// <summary>
		/// The label comes from the validation's NameWithUnit, and Validation is assigned only
		/// after the chained constructor has finished.
		/// </summary>
		public ComboBox(
			Validation.IValidation validation, int centerY,
			ControlWithLabelConfiguration labelConfiguration,
			IEnumerable<string> displayValues,
			IEnumerable<T> keys,
			EventHandler click)

			: this(
			validation.NameWithUnit, GetFrame(centerY, labelConfiguration), labelConfiguration,
			displayValues, keys,
			click)
		{
			Validation = validation;
		}
		public ComboBox(
			string label, int centerY,
			ControlWithLabelConfiguration labelConfiguration,
			IEnumerable<string> displayValues,
			IEnumerable<T> keys,
			EventHandler click)

			: this(
			label, GetFrame(centerY, labelConfiguration), labelConfiguration,
			displayValues, keys,
			click)
		{
		}


		// "frame" in this case only needs to be the position of the box that displays selected value. 
		// The portion of the frame that holds the label won't be used
		public ComboBox(
			string label, Rectangle frame,
			ControlWithLabelConfiguration labelConfiguration,
			EventHandler click)

			: this(
			label, frame, labelConfiguration,
			GlobalUtilities.EnumGetValues<T>().Select(v => UI.Tools.EnumTranslator.Translate(v)),
			GlobalUtilities.EnumGetValues<T>(),
			click)
		{
		}

		public ComboBox(
			string label, Rectangle frame,
			ControlWithLabelConfiguration labelConfiguration,
			IEnumerable<string> displayValues,
			EventHandler click)

			: this(
			label, frame,
			labelConfiguration,
			displayValues, displayValues.Cast<T>(),
			click)
		{
		}

		public ComboBox(
			string label, Rectangle frame,
			ControlWithLabelConfiguration labelConfiguration,
			IEnumerable<string> displayValues,
			IEnumerable<T> keys,
			EventHandler click)

			: base(frame, labelConfiguration)
		{
			// Both sequences are copied to arrays once, and index i of _displayValues shows the
			// item whose key is _keys[i], so arrays of unequal length are rejected.
			_displayValues = displayValues.ToArray();
			_keys = keys.ToArray();

			if (_displayValues.Length != _keys.Length)
			{
				throw new ArgumentException();
			}

			_label = label;

			// The click handler is attached to ValueChanged, so it runs on every selection change
			// rather than on a key press; construction never fires it, because _selectedIndex
			// starts at 0 without going through the setter.
			if (click != null)
			{
				ValueChanged += click;
			}
		}

		public string SelectedDisplayValue
		{
			// Array.IndexOf returns the first match, or -1 when the value is absent, and the
			// SelectedIndex setter rejects -1 with ArgumentOutOfRangeException.
			set { SelectedIndex = Array.IndexOf(_displayValues, value); }
			get { return _displayValues[_selectedIndex]; }
		}

		public T SelectedKey
		{
			set { SelectedIndex = Array.IndexOf(_keys, value); }
			get { return _keys[_selectedIndex]; }
		}

		public int SelectedIndex
		{
			set
			{
				// This check comes before the range test, so reassigning the current index never
				// throws and never raises events.
				if (_selectedIndex == value)
				{
					return;
				}

				if (value < 0 || value >= _keys.Length)
				{
					throw new ArgumentOutOfRangeException();
				}

				_selectedIndex = value;
				// The error is cleared and a redraw requested before listeners are notified, so
				// handlers already see the new value in place.
				ClearError();
				NotifyChanged();

				if (ValueChanged != null)
				{
					ValueChanged(this, new EventArgs());
				}
			}

			get { return _selectedIndex; }
		}

		public override bool IsFocused
		{
			get { return _isFocused; }
			set
			{
				if (_isFocused == value)
				{
					return;
				}

				_isFocused = value;
				NotifyChanged();
			}
		}

		public override bool CanReleaseFocus
		{
			get { return true; }
		}

		public string Label
		{
			get { return _label; }
			set
			{
				if (_label == value)
				{
					return;
				}

				_label = value;
				NotifyChanged();
			}
		}

		private bool IsLeftButtonPressed
		{
			set
			{
				if (_isLeftButtonPressed == value)
				{
					return;
				}

				_isLeftButtonPressed = value;

				// The index steps on release, not on press; while the key is held, the pressed
				// flag only drives the arrow highlight. With 3 items at index 0: (0 + 3 - 1) % 3 =
				// 2.
				if (!_isLeftButtonPressed)
				{
					// this will properly 'wrap' the selection from the 
					// first to the last item if need be
					this.SelectedIndex = (_selectedIndex + _keys.Length - 1) % _keys.Length;
				}

				NotifyChanged();
			}
		}

		private bool IsRightButtonPressed
		{
			set
			{
				if (_isRightButtonPressed == value)
				{
					return;
				}

				_isRightButtonPressed = value;

				// With 3 items at index 2: (2 + 1) % 3 = 0.
				if (!_isRightButtonPressed)
				{
					// this will properly 'wrap' the selection from the 
					// last to the first item if need be
					this.SelectedIndex = (_selectedIndex + 1) % _keys.Length;
				}

				NotifyChanged();
			}
		}

		public override void HandleKeypadKey(KeypadKey key, KeypadKeyState state)
		{
			switch (key)
			{
				case KeypadKey.ArrowLeft:
					// Any state other than Down counts as a release, and the release is what
					// triggers the step.
					IsLeftButtonPressed = state == KeypadKeyState.Down;
					break;

				case KeypadKey.ArrowRight:
					IsRightButtonPressed = state == KeypadKeyState.Down;
					break;

				// Select and Backspace raise their events only on Down; other keys are ignored.
				case KeypadKey.Select:
					if (state == KeypadKeyState.Down && SelectButtonPressed != null)
					{
						SelectButtonPressed(this, new EventArgs());
					}
					break;

				case KeypadKey.Backspace:
					if (state == KeypadKeyState.Down && BackspaceButtonPressed != null)
					{
						BackspaceButtonPressed(this, new EventArgs());
					}
					break;
			}
		}

		public override void RenderToGraphics(GraphicsX graphics, Point offset)
		{
			if (!IsVisible)
			{
				return;
			}

			string val = _displayValues[_selectedIndex];

			RenderBase(graphics, offset, _label, val, _isLeftButtonPressed, _isRightButtonPressed);
		}

		/// <summary>
		/// RememberOriginalValues stores a snapshot here, and CheckOriginalValuesChanged compares
		/// only the current index against it, so stepping away and back counts as unchanged.
		/// </summary>
		private int _originalValueIndex;

		public void RememberOriginalValues()
		{
			_originalValueIndex = _selectedIndex;
		}

		public bool CheckOriginalValuesChanged()
		{
			return (_originalValueIndex != _selectedIndex);
		}
	}
}
