/*
 * Message view with a bold top-aligned label and up to two soft buttons; each button pops the
 * view, then passes its button type to the optional closed handler.
 */
using System;
using System.Drawing;

namespace TalteVan.UI.FormsX
{
	public class MessageBox : View
	{
		public MessageBox(string message, string title)
			: this(message, title, MessageBoxButtonType.Close, MessageBoxButtonType.None, null)
		{ }

		public MessageBox(string message, string title, EventHandler<MessageBoxEventArgs> closed)
			: this(message, title, MessageBoxButtonType.Close, MessageBoxButtonType.None, closed)
		{ }

		public MessageBox(string message, string title, MessageBoxButtonType leftButton, MessageBoxButtonType rightButton)
			: this(message, title, leftButton, rightButton, null)
		{ }

		public MessageBox(string message, string title, MessageBoxButtonType leftButton, MessageBoxButtonType rightButton, EventHandler<MessageBoxEventArgs> closed)
			: base(title)
		{
			// A None button type yields no button; each button's icon is looked up by the button
			// type's name under Icons.
			InitializeComponent(message,
				leftButton != MessageBoxButtonType.None ? new Button(leftButton.Translate(), ButtonType.SoftLeft, UIUtilities.TryLoadGlobalImage("Icons/{0}.png".FormatWith(leftButton)), delegate {
					Navigator.PopView();
					if (closed != null)
						closed(this, new MessageBoxEventArgs(leftButton));
				}) : null,
				rightButton != MessageBoxButtonType.None ? new Button(rightButton.Translate(), ButtonType.SoftRight, UIUtilities.TryLoadGlobalImage("Icons/{0}.png".FormatWith(rightButton)), delegate {
					// The view is popped before the handler runs, so the handler sees the
					// navigator without this box.
					Navigator.PopView();
					if (closed != null)
						closed(this, new MessageBoxEventArgs(rightButton));
				}) : null);
		}

		void InitializeComponent(string message, Button leftButton, Button rightButton)
		{
			AddChild(new Label(new Rectangle(10, 44, Frame.Width - 20, Frame.Height - 34 - 34 - 20)) { Text = message, Font = Tools.Fonts.GetFont(FontStyle.Bold), VerticalAlignment = VerticalAlignment.Top });

			if (leftButton != null)
				LeftSoftButton = AddChild(leftButton);

			if (rightButton != null)
				RightSoftButton = AddChild(rightButton);
		}
	}
}
