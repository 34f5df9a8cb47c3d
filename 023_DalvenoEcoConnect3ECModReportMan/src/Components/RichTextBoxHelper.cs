/*
 * Attaches a string property to a RichTextBox so that a binding can push RTF into the document and
 * receive the document's RTF back. Setting the property loads the string into the whole document.
 * Edits then write the text back through SetDocumentText, which marks the current thread so that
 * the change callback skips reloading the value it has just received.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Dalveno.EcoConnect3.ECModReportManager.Components;

public class RichTextBoxHelper : DependencyObject
{
    private static HashSet<Thread> _recursionProtection = [];

    public static readonly DependencyProperty DocumentTextProperty
        = DependencyProperty.RegisterAttached(nameof(DocumentTextProperty).Replace("Property", ""), typeof(string), typeof(RichTextBoxHelper), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (obj, e) =>
        {
            if (_recursionProtection.Contains(Thread.CurrentThread))
                return;
            var richTextBox = (RichTextBox)obj;
            // If the string is not valid RTF, Load throws and the catch shows it as plain text.
            try
            {
                var stream = new MemoryStream(Encoding.UTF8.GetBytes(GetDocumentText(richTextBox)));
                var textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                stream.Position = 0;
                textRange.Load(stream, DataFormats.Rtf);
            }
            catch
            {
                richTextBox.Document = new FlowDocument(new Paragraph(new Run(GetDocumentText(richTextBox))));
            }

            richTextBox.TextChanged -= OnTextChanged;
            richTextBox.TextChanged += OnTextChanged;
        }));

    private static void OnTextChanged(object sender, TextChangedEventArgs ee)
    {
        if (sender is RichTextBox box)
        {
            MemoryStream stream = new ();
            var textRange = new TextRange(box.Document.ContentStart, box.Document.ContentEnd);
            textRange.Save(stream, DataFormats.Rtf);
            SetDocumentText(box, Encoding.UTF8.GetString(stream.ToArray()));
        }
    }


    public static string GetDocumentText(DependencyObject obj)
    {
        return (string)obj.GetValue(DocumentTextProperty);
    }

    public static void SetDocumentText(DependencyObject obj, string value)
    {
        // The thread stays in the set only while the value is being written, so the change
        // callback returns early for writes made here but runs for values that come from a
        // binding.
        _recursionProtection.Add(Thread.CurrentThread);
        obj.SetValue(DocumentTextProperty, value);
        _recursionProtection.Remove(Thread.CurrentThread);
    }
}
