// Stand-in for FirstFloor ModernUI's ModernDialog: a modal window showing its Content above a row
// of buttons; each ready-made button closes it and records which one was pressed.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace FirstFloor.ModernUI.Windows.Controls
{
    public class ModernDialog : Window
    {
        public static readonly DependencyProperty ButtonsProperty = DependencyProperty.Register("Buttons",
            typeof(IEnumerable<Button>), typeof(ModernDialog));

        static ModernDialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModernDialog), new FrameworkPropertyMetadata(typeof(ModernDialog)));
        }

        public ModernDialog()
        {
            OkButton = CreateButton("ok", MessageBoxResult.OK, true);
            CancelButton = CreateButton("cancel", MessageBoxResult.Cancel, false);
            YesButton = CreateButton("yes", MessageBoxResult.Yes, true);
            NoButton = CreateButton("no", MessageBoxResult.No, false);
            CloseButton = CreateButton("close", MessageBoxResult.None, false);
            Buttons = new[] { CloseButton };
        }

        public IEnumerable<Button> Buttons
        {
            get { return (IEnumerable<Button>)GetValue(ButtonsProperty); }
            set { SetValue(ButtonsProperty, value); }
        }

        public Button OkButton { get; }

        public Button CancelButton { get; }

        public Button YesButton { get; }

        public Button NoButton { get; }

        public Button CloseButton { get; }

        /// <summary>The button pressed; None when the dialog was closed another way.</summary>
        public MessageBoxResult MessageBoxResult { get; private set; } = MessageBoxResult.None;

        public static MessageBoxResult ShowMessage(string text, string title, MessageBoxButton button, Window owner = null)
        {
            // The text is shown as a plain TextBlock in this stub, while ModernUI's ShowMessage
            // puts it in a BBCodeBlock, where BBCode tags in the text render as formatting instead
            // of appearing literally.
            var dialog = new ModernDialog
            {
                Title = title,
                Content = new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, MaxWidth = 480 },
                Owner = owner
            };
            dialog.Buttons = button switch
            {
                MessageBoxButton.OKCancel => new[] { dialog.OkButton, dialog.CancelButton },
                MessageBoxButton.YesNo => new[] { dialog.YesButton, dialog.NoButton },
                MessageBoxButton.YesNoCancel => new[] { dialog.YesButton, dialog.NoButton, dialog.CancelButton },
                _ => new[] { dialog.OkButton }
            };
            dialog.ShowDialog();
            return dialog.MessageBoxResult;
        }

        private Button CreateButton(string content, MessageBoxResult result, bool dialogResult)
        {
            var button = new Button { Content = content, MinWidth = 80, Margin = new Thickness(6, 0, 0, 0) };
            button.Click += (s, e) =>
            {
                MessageBoxResult = result;
                DialogResult = dialogResult;
            };
            return button;
        }
    }
}
