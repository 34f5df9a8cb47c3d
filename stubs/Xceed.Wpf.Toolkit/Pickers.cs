// Stand-in for the Xceed Extended WPF Toolkit's DateTimePicker, ColorPicker and RichTextBox: a
// date typed into a text box, a colour chosen from the named colours, and WPF's own rich text box.
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Only two formats are defined here, whereas the toolkit's enum also has ShortDate, LongDate,
    /// ShortTime, LongTime and others.
    /// </summary>
    public enum DateTimeFormat
    {
        FullDateTime,
        Custom
    }

    /// <summary>Shows Value in its PART_TextBox in the chosen format; typed text is read back on Enter or on leaving the box.</summary>
    public class DateTimePicker : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(DateTime?),
            typeof(DateTimePicker), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DateTimePicker)d).OnValueChanged(e.OldValue, e.NewValue)));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(DateTimePicker));

        private TextBox _textBox;

        static DateTimePicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimePicker), new FrameworkPropertyMetadata(typeof(DateTimePicker)));
        }

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Format, FormatString and TextAlignment are plain properties here, so bindings and styles
        /// cannot set them, unlike the toolkit, where they are dependency properties.
        /// </summary>
        public DateTimeFormat Format { get; set; }

        public string FormatString { get; set; }

        public TextAlignment TextAlignment { get; set; }

        /// <summary>Kept for callers; the stand-in has no drop-down calendar, time picker or spinner.</summary>
        public Visibility TimePickerVisibility { get; set; }

        public bool ShowButtonSpinner { get; set; }

        public bool AutoCloseCalendar { get; set; }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        private string Pattern => Format == DateTimeFormat.Custom ? FormatString : "F";

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _textBox = GetTemplateChild("PART_TextBox") as TextBox;
            if (_textBox != null)
            {
                _textBox.TextAlignment = TextAlignment;
                _textBox.LostFocus += (s, e) => ReadText();
                _textBox.KeyDown += (s, e) =>
                {
                    if (e.Key == Key.Enter)
                    {
                        ReadText();
                    }
                };
                ShowValue();
            }
        }

        private void OnValueChanged(object oldValue, object newValue)
        {
            ShowValue();
            RaiseEvent(new RoutedPropertyChangedEventArgs<object>(oldValue, newValue, ValueChangedEvent));
        }

        private void ShowValue()
        {
            // Text being typed is left alone; it is shown formatted once the box is left.
            if (_textBox != null && !_textBox.IsKeyboardFocusWithin)
            {
                _textBox.Text = Value?.ToString(Pattern, CultureInfo.CurrentCulture) ?? string.Empty;
            }
        }

        private void ReadText()
        {
            var text = _textBox.Text.Trim();
            if (text.Length == 0)
            {
                Value = null;
            }
            else if (DateTime.TryParseExact(text, Pattern, CultureInfo.CurrentCulture, DateTimeStyles.None, out var exact))
            {
                Value = exact;
            }
            else if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out var parsed))
            {
                Value = parsed;
            }
            ShowValue();
        }
    }

    /// <summary>Picks SelectedColor from the named colours in its PART_Colors combo box.</summary>
    public class ColorPicker : Control
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color?),
            typeof(ColorPicker), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((ColorPicker)d).RaiseEvent(new RoutedPropertyChangedEventArgs<Color?>((Color?)e.OldValue, (Color?)e.NewValue, SelectedColorChangedEvent))));

        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent("SelectedColorChanged",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color?>), typeof(ColorPicker));

        /// <summary>
        /// Only the Colors class's named colours are offered, with duplicates dropped, whereas the
        /// toolkit's picker also lets the user choose any colour in an advanced mode.
        /// </summary>
        private static readonly Color[] NamedColors = typeof(Colors).GetProperties().Select(p => (Color)p.GetValue(null)).Distinct().ToArray();

        static ColorPicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorPicker), new FrameworkPropertyMetadata(typeof(ColorPicker)));
        }

        public Color? SelectedColor
        {
            get { return (Color?)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<Color?> SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_Colors") is ComboBox colors)
            {
                colors.ItemsSource = NamedColors;
            }
        }
    }

    /// <summary>
    /// This adds nothing to WPF's box, whereas the toolkit's RichTextBox also has a bindable Text
    /// property and a TextFormatter.
    /// </summary>
    public class RichTextBox : System.Windows.Controls.RichTextBox
    {
    }
}
