/*
 * Tracks which control in an ordered list holds keypad focus for a view or a menu, and routes
 * keypad input for it. HandleKeypadKey first hands keys to a visible menu's manager, then to the
 * view, and only then handles them here: arrows move focus through visible controls, soft keys
 * send Select to the view's soft buttons, and digit keys jump to a button with that shortcut. Any
 * other key goes to the focused control. Every focus change goes through the FocusedControl
 * setter, so flag updates, scrolling and FocusChanged stay together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework.Device;
using TalteVan.UI.Core;

namespace TalteVan.UI.FormsX
{
    public class FocusManager
    {
        private IFocusableControl _focusedControl;
        private readonly List<IFocusableControl> _controls = new List<IFocusableControl>();
        /// <summary>
        /// Only the field given to the chosen constructor is set; HandleKeypadKey falls back to
        /// _menu.View when _view is null.
        /// </summary>
        private readonly View _view;
        private readonly Menu _menu;

        public FocusManager(View view)
        {
            _view = view;
        }

        public FocusManager(Menu menu)
        {
            _menu = menu;
        }

        public bool ValidateOnFocusChange { get; set; }

        public IFocusableControl FocusedControl
        {
            get { return _focusedControl; }
            set
            {
                // Assigning the current control again is a no-op and raises no event.
                if (_focusedControl == value)
                    return;

                if (_focusedControl != null)
                    _focusedControl.IsFocused = false;

                // A non-null control must already have been passed to Add; null is accepted and
                // clears focus.
                if (value != null && !_controls.Contains(value))
                    throw new ArgumentException();

                _focusedControl = value;

                if (_focusedControl != null)
                    _focusedControl.IsFocused = true;

                // The cast requires a non-null focused object to derive from Control.
                if (AppContext.Navigator != null && value != null)
                    AppContext.Navigator.EnsureVisible((Control) value);

                if (FocusChanged != null)
                    FocusChanged(this, new EventArgs());
            }
        }

        public void FocusNext()
        {
            if (!_controls.Any())
            {
                FocusedControl = null;
                return;
            }

            if (_focusedControl == null)
            {
                // If no control is visible this yields null, and focus stays empty.
                FocusedControl = _controls.FirstOrDefault(c => c.IsVisible);
                return;
            }

            // For controls [A, B hidden, C] with A focused, index starts at 1, skips hidden B, and
            // focuses C; from the last visible control focus stays put, with no wrap-around.
            int index = _controls.IndexOf(_focusedControl) + 1;

            while (index < _controls.Count && !_controls[index].IsVisible) index++;
            if (index >= _controls.Count) return;
            FocusedControl = _controls[index];
        }

        public void FocusPrevious()
        {
            if (!_controls.Any())
            {
                FocusedControl = null;
                return;
            }

            // Unlike FocusNext, nothing is picked when no control is focused yet.
            if (_focusedControl == null)
                return;

            // Stops at the first visible control; there is no wrap to the end.
            int index = _controls.IndexOf(_focusedControl) - 1;

            while (index >= 0 && !_controls[index].IsVisible) index--;
            if (index < 0) return;
            FocusedControl = _controls[index];
        }

        public void Add(IFocusableControl control)
        {
            _controls.Add(control);

            // The first control added gets focus automatically, whether or not it is visible.
            if (_focusedControl == null)
                FocusedControl = control;
        }

        public void Remove(IFocusableControl control)
        {
            // Focus moves before the removal because the setter rejects controls not in the list;
            // the replacement is the first other control, even a hidden one.
            if (FocusedControl == control)
                FocusedControl = _controls.FirstOrDefault(c => c != control);

            _controls.Remove(control);
        }

        public int Count
        {
            get { return _controls.Count; }
        }

        public void HandleKeypadKey(KeypadKey key, KeypadKeyState state)
        {
            // if a menu is visible, shove the keypress down to the menu
            if (_view != null && _view.Menu != null && _view.Menu.IsVisible)
            {
                // A visible menu takes the key completely; the view and these controls never see
                // it.
                _view.Menu.FocusManager.HandleKeypadKey(key, state);
                return;
            }

            // If the view can handle the keypress, then just return.
            if (_view != null && _view.HandleKeypadKey(key, state))
                return;

            // The view didn't handle the keypress.  Now try to handle it here.
            var v = _view ?? _menu.View;

            // If down key pressed, move to the next control
            if (key == KeypadKey.ArrowDown && _controls.Count > 1)
            {
                // Only the press moves focus, so a press and release pair moves it by exactly one.
                if (state == KeypadKeyState.Down)
                {
                    if (CanChangeFocus()) FocusNext();
                }
            }
            // if Up key pressed, move to the previous control
            else if (key == KeypadKey.ArrowUp && _controls.Count > 1)
            {
                if (state == KeypadKeyState.Down)
                {
                    if (CanChangeFocus()) FocusPrevious();
                }
            }
            // if left soft key is pressed, send enter to that system
            else if (key == KeypadKey.SoftLeft)
            {
                if (v.LeftSoftButton != null)
                {
                    if (CanChangeFocus())
                    {
                        // When this manager belongs to a visible menu opened from the right soft
                        // button, pressing the left soft key hides that menu first.
                        if (_menu != null &&
                            _menu.IsVisible &&
                            _menu.Button.ButtonType == ButtonType.SoftRight)
                        {
                            _menu.IsVisible = false;
                        }

                        // The original state is passed on, so the button sees both press and
                        // release as Select.
                        v.LeftSoftButton.HandleKeypadKey(KeypadKey.Select, state);
                    }
                }
            }
            // if right soft key is pressed, send enter to that system
            else if (key == KeypadKey.SoftRight)
            {
                if (v.RightSoftButton != null)
                {
                    if (CanChangeFocus())
                    {
                        if (_menu != null &&
                            _menu.IsVisible &&
                            _menu.Button.ButtonType == ButtonType.SoftLeft)
                        {
                            _menu.IsVisible = false;
                        }

                        v.RightSoftButton.HandleKeypadKey(KeypadKey.Select, state);
                    }
                }
            }
            // Else, not a key the FocusManager can handle.
            else
            {
                // if no focused control yet, or if focused control is a button,
                // check if any buttons use a shortcut key.
                if (FocusedControl == null || FocusedControl is Button)
                {
                    // A button hotkey was pressed...
                    if (key >= KeypadKey.Numeric0 && key <= KeypadKey.Numeric9 && CanChangeFocus())
                    {
                        // The first button in list order with the matching shortcut wins; it is
                        // focused before receiving the key.
                        var c = (_controls.OfType<Button>()
                            .FirstOrDefault(b => b.ShortcutKey == key));
                        if (c != null)
                        {
                            FocusedControl = c;
                            c.HandleKeypadKey(key, state);
                            return;
                        }
                    }
                }

                // if a control is currently focused, it may need to do something
                if (FocusedControl != null)
                    FocusedControl.HandleKeypadKey(key, state);
            }
        }

        private bool CanChangeFocus()
        {
            // With validation off this is always true; otherwise the focused control can block any
            // focus move.
            return !ValidateOnFocusChange ||
                   _focusedControl == null ||
                   _focusedControl.CanReleaseFocus;
        }

        /// <summary>
        /// Raised after the IsFocused flags are updated and the navigator has been asked to show
        /// the new control.
        /// </summary>
        public event EventHandler FocusChanged;
    }
}
