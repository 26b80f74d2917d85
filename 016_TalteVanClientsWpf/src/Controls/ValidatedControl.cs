/*
 * A base class for validated editors: a DockPanel holding a label on top, an error button on the
 * right and a bordered slot that the subclass fills through SetEditControl. Every binding uses
 * this control as Source with paths through InputField, so replacing the field retargets them all,
 * and the whole control collapses when the field is not visible. The error button and a red border
 * appear only while the field's last validation failed and the control is enabled.
 * ValidateOrShowErrorMessageBox runs validation on demand and reports failure in a message box.
 */
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Tools.Converters;
using TalteVan.Framework.UI.InputFields;
using TalteVan.Localization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace TalteVan.Clients.Wpf.Controls
{
    /// <summary>
    /// This is an easy to use control for editing a formatted value.
    /// </summary>
    public abstract class ValidatedControl<TField> : DockPanel where TField : IInputField
    {
        protected ValidatedControl()
        {
            SetBinding(VisibilityProperty, new Binding("InputField.IsVisible")
            {
                Source = this,
                Converter = BoolToCollapsedVisibilityConverter.Instance
            });

            Label = new TextBlock();
            Children.Add(Label);
            DockPanel.SetDock(Label, Dock.Top);
            Label.Margin = new Thickness(0.0, 10.0, 5.0, 3.0);
            Label.VerticalAlignment = VerticalAlignment.Center;

            Label.SetBinding(TextBlock.TextProperty, new Binding("InputField.Label") { Source = this });
            // The label is shown only while ShowLabel is true, which is its default.
            Label.SetBinding(VisibilityProperty, new Binding("ShowLabel") { Source = this, Converter = BoolToCollapsedVisibilityConverter.Instance });

            ErrorButton = new Button
            {
                Content = "!",
                Focusable = false,
                Width = 17.0,
                Background = Brushes.Red,
                Foreground = Brushes.White
            };

            Children.Add(ErrorButton);
            DockPanel.SetDock(ErrorButton, Dock.Right);
            ErrorButton.SetBinding(FrameworkElement.ToolTipProperty, new Binding("InputField.ErrorMessage")
            {
                Source = this
            });
            // The message box is owned by the window that contains this control, and the generic
            // error text serves as its caption.
            ErrorButton.Click += async (a, b) =>
            {
                // Prop can still be null if load has not completed yet
                await MessageBoxEx.ShowAsync(Window.GetWindow(this), InputField?.ErrorMessage ?? Lang.Common_Error,
                    Lang.Common_Error, icon: MessageBoxIcon.Error);
            };
            // The base setter keeps the button collapsed; the trigger shows it only when
            // validation failed and the control is enabled. A null InputField or LastValidation
            // leaves the first condition unmet, so the button stays hidden.
            ErrorButton.Style = new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter(VisibilityProperty, Visibility.Collapsed)
                },
                Triggers =
                {
                    new MultiDataTrigger
                    {
                        Conditions =
                        {
                            new Condition(new Binding("InputField.LastValidation.IsSuccessful")
                            {
                                Source = this,
                            }, false),
                            new Condition(new Binding("IsEnabled")
                            {
                                Source = this,

                            }, true),
                        },
                        Setters =
                        {
                            new Setter(VisibilityProperty, Visibility.Visible)
                        }
                    }
                }
            };

            // Added after the label and the error button, the border is the last child and so
            // fills the space they leave.
            EditControlBorder = new Border();
            Children.Add(EditControlBorder);
            EditControlBorder.BorderThickness = new Thickness(1.0);
            // Under the same two conditions as the error button, the border turns red and shows
            // the error as its tooltip; otherwise the style sets no brush, so the one-pixel border
            // draws nothing.
            EditControlBorder.Style = new Style(typeof(Border))
            {
                Triggers =
                {
                    new MultiDataTrigger
                    {
                        Conditions =
                        {
                            new Condition(new Binding("InputField.LastValidation.IsSuccessful")
                            {
                                Source = this,
                            }, false),
                            new Condition(new Binding("IsEnabled")
                            {
                                Source = this,

                            }, true),
                        },
                        Setters =
                        {
                            new Setter(Border.BorderBrushProperty,Brushes.Red),
                            new Setter(ToolTipProperty, new Binding("InputField.ErrorMessage")
                            {
                                Source = this,
                            })
                        }
                    }
                }
            };
        }

        public TextBlock Label { get; }

        /// <summary>
        /// Validates the field; when it fails, its error is shown in a message box.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> ValidateOrShowErrorMessageBox()
        {
            // InputField is read without a null check, so a field must be assigned before this is
            // called.
            if (InputField.Validate())
                return true;

            // A failed field with no message still shows the generic error text.
            await MessageBoxEx.ShowAsync(Window.GetWindow(this), InputField.ErrorMessage ?? Lang.Common_Error, Lang.Common_Error, icon: MessageBoxIcon.Error);
            return false;
        }

        public Button ErrorButton { get; }

        public Border EditControlBorder { get; }

        protected void SetEditControl(UIElement control)
        {
            // Replaces any control set earlier; the border holds a single child.
            EditControlBorder.Child = control;
        }

        public bool ShowLabel
        {
            get { return (bool)GetValue(ShowLabelProperty); }
            set { SetValue(ShowLabelProperty, value); }
        }

        public static readonly DependencyProperty ShowLabelProperty =
            DependencyProperty.Register(nameof(ShowLabel), typeof(bool), typeof(ValidatedControl<TField>), new PropertyMetadata(true));

        public TField InputField
        {
            get { return (TField)GetValue(InputFieldProperty); }
            set { SetValue(InputFieldProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so the field starts at the type's default and a change runs
        /// no callback; the bindings above react to it through their InputField paths.
        /// </summary>
        public static readonly DependencyProperty InputFieldProperty =
            DependencyProperty.Register(nameof(InputField), typeof(TField), typeof(ValidatedControl<TField>));
    }
}
