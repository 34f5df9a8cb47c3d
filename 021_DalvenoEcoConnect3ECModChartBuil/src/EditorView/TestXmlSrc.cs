/*
 * Reads sample chart XML text from a fixed file path for testing.
 */
namespace  Dalveno.EcoConnect3.ECModChartBuilder.EditorView
{
    public class TestXmlSrc
    {
        public static string Meteogram2Day()
        {
            return System.IO.File.ReadAllText(@"W:\EcoConnect3\Projects\AAAATest\Meteogram1.xml");
        }
    }
}
