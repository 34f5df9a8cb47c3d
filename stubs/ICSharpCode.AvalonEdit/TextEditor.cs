// Stand-in for AvalonEdit's TextEditor: a plain multi-line, monospaced text box; syntax
// highlighting and line numbers are accepted but not drawn.
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : TextBox
    {
        public TextEditor()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            FontFamily = new FontFamily("Consolas, Courier New");
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }

        /// <summary>Name of the highlighting, e.g. "XML".</summary>
        public string SyntaxHighlighting { get; set; }

        public bool ShowLineNumbers { get; set; }
    }
}
