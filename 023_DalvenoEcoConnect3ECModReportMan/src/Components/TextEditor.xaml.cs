/*
 * A formatting toolbar over a rich text box, where the combo boxes and the colour picker apply
 * font family, size and colour to the current selection. Whenever the selection moves, the toolbar
 * is reset to show the selection's values. Bold, italic and underline work through the buttons'
 * editing commands, so only their checked state is set here. Setting the combo boxes and the
 * picker from the selection raises their change handlers, which apply the same value back onto the
 * selection.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Dalveno.EcoConnect3.ECModReportManager.Components;

/// <summary>
/// Interaction logic for TextEditor.xaml
/// </summary>
public partial class TextEditor
{
    public TextEditor()
    {
        InitializeComponent();

        CmbFontFamily.ItemsSource = Fonts.SystemFontFamilies.OrderBy(f => f.Source);
        // Offers sizes 8 to 29, because Range(8, 22) yields 22 numbers starting at 8.
        CmbFontSize.ItemsSource = Enumerable.Range(8, 22).Select(number => number);
    }

    private void OnFontFamilySelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (CmbFontFamily.SelectedItem is null) return;

        RichTextBoxEditor.Selection.ApplyPropertyValue(TextElement.FontFamilyProperty, CmbFontFamily.SelectedItem);
    }

    private void OnFontSizeSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (CmbFontSize.SelectedItem is null) return;

        // The size is passed in its text form, for example "12" for the item 12.
        RichTextBoxEditor.Selection.ApplyPropertyValue(TextElement.FontSizeProperty, CmbFontSize.SelectedItem.ToString());
    }

    private void OnSelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color?> e)
    {
        if (FontColorPicker.SelectedColor is null) return;
        RichTextBoxEditor.Selection.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush((Color)FontColorPicker.SelectedColor));
    }

    private void RichTextBoxEditor_OnSelectionChanged(object sender, RoutedEventArgs e)
    {
        // let's get font weight
        var fontWeight = RichTextBoxEditor.Selection.GetPropertyValue(TextElement.FontWeightProperty);
        // GetPropertyValue returns UnsetValue when the selection mixes values, so a selection that
        // is only partly bold leaves the button unchecked; italic and underline follow the same
        // rule.
        BtnBold.IsChecked = (fontWeight != DependencyProperty.UnsetValue) && (fontWeight.Equals(FontWeights.Bold));

        // let's get font style
        var fontStyle = RichTextBoxEditor.Selection.GetPropertyValue(TextElement.FontStyleProperty);
        BtnItalic.IsChecked = (fontStyle != DependencyProperty.UnsetValue) && (fontStyle.Equals(FontStyles.Italic));

        // let's get font underline
        var fontUnderLine = RichTextBoxEditor.Selection.GetPropertyValue(Inline.TextDecorationsProperty);
        BtnUnderLine.IsChecked = (fontUnderLine != DependencyProperty.UnsetValue) && (fontUnderLine.Equals(TextDecorations.Underline));

        // let's get font family
        var fontFamily = RichTextBoxEditor.Selection.GetPropertyValue(TextElement.FontFamilyProperty);
        CmbFontFamily.SelectedItem = fontFamily;

        // let's get font size
        var fontSize = RichTextBoxEditor.Selection.GetPropertyValue(TextElement.FontSizeProperty);
        CmbFontSize.Text = fontSize.ToString();

        // let's get font color
        var fontColor = RichTextBoxEditor.Selection.GetPropertyValue(TextElement.ForegroundProperty);
        // When the selection has mixed colours, the picker keeps its previous colour.
        if (fontColor == DependencyProperty.UnsetValue)
        {
            return;
        }
        FontColorPicker.SelectedColor = ((SolidColorBrush)fontColor).Color;
    }
}
