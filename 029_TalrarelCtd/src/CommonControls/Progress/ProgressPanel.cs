using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Talrarel.Ctd.CommonControls.Progress
{
    /// <summary>
    /// Shows a long operation's progress with a Cancel button while it runs, and its result with
    /// an OK button when it has ended. Hidden before the operation starts.
    /// </summary>
    public sealed class ProgressPanel : StackPanel
    {
        /// <summary>
        /// Any change to Status, Progress or ErrorMessage reruns Update, so the panel always
        /// reflects all three.
        /// </summary>
        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register(
            "Status", typeof(ProcessingStatus), typeof(ProgressPanel), new PropertyMetadata(ProcessingStatus.NotStarted, (d, e) => ((ProgressPanel)d).Update()));
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register(
            "Progress", typeof(int), typeof(ProgressPanel), new PropertyMetadata(0, (d, e) => ((ProgressPanel)d).Update()));
        public static readonly DependencyProperty ErrorMessageProperty = DependencyProperty.Register(
            "ErrorMessage", typeof(string), typeof(ProgressPanel), new PropertyMetadata(null, (d, e) => ((ProgressPanel)d).Update()));

        private readonly ProgressBar _progressBar = new ProgressBar { Height = 16, Minimum = 0, Maximum = 100 };
        private readonly TextBlock _message = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 4) };
        private readonly Button _button = new Button { MinWidth = 75, HorizontalAlignment = HorizontalAlignment.Right };

        public ProgressPanel()
        {
            Children.Add(_progressBar);
            Children.Add(_message);
            Children.Add(_button);
            _button.Click += (s, e) =>
                {
                    // The single button changes meaning with Status. Error raises ErrorClick,
                    // Success raises SuccessClick, and otherwise CancelClick. It is disabled while
                    // canceling and hidden before start.
                    EventHandler handler = Status == ProcessingStatus.Error ? ErrorClick : Status == ProcessingStatus.Success ? SuccessClick : CancelClick;
                    if (handler != null)
                        handler(this, EventArgs.Empty);
                };
            // Applies the defaults: NotStarted, so the panel starts collapsed.
            Update();
        }

        public ProcessingStatus Status
        {
            get { return (ProcessingStatus)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        public int Progress
        {
            get { return (int)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        public string ErrorMessage
        {
            get { return (string)GetValue(ErrorMessageProperty); }
            set { SetValue(ErrorMessageProperty, value); }
        }

        public event EventHandler CancelClick;
        public event EventHandler ErrorClick;
        public event EventHandler SuccessClick;

        private void Update()
        {
            Visibility = Status == ProcessingStatus.NotStarted ? Visibility.Collapsed : Visibility.Visible;
            _progressBar.Value = Progress;
            // The bar shows only while the work runs or is being canceled.
            _progressBar.Visibility = Status == ProcessingStatus.Running || Status == ProcessingStatus.Canceling ? Visibility.Visible : Visibility.Collapsed;
            // ErrorMessage appears only on Error. While running, the text is empty.
            _message.Text = Status == ProcessingStatus.Error ? ErrorMessage : Status == ProcessingStatus.Success ? "Done." : Status == ProcessingStatus.Canceling ? "Canceling..." : "";
            _button.Content = Status == ProcessingStatus.Running || Status == ProcessingStatus.Canceling ? "Cancel" : "OK";
            // Disabled during Canceling so a second cancel cannot be requested.
            _button.IsEnabled = Status != ProcessingStatus.Canceling;
        }
    }
}
