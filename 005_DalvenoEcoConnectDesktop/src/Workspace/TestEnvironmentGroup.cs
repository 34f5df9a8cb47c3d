/*
 * Holds a small group of configuration values that XmlSerializer can write and read: three strings
 * and one double. Each value is a child element named after its property, under a
 * TestEnvironmentGroup root. The public parameterless constructor lets the serializer create
 * instances, and the four-argument constructor fills every property at once for code that builds
 * groups directly.
 */
using System;
using System.Xml.Serialization;

namespace Dalveno.EcoConnectDesktop.Workspace
{
    /// <summary>
    /// This represents a possible piece of configuration but is not jsut a loose grouping.
    /// In other words you can accumulate jsut whatever in hre you want which will
    /// make it useful in serialising or for other purposes.
    /// and what the properties are can be defined however you want, or what types they are.
    /// 
    /// The properties are just a string values but you could also use more complex types.
    /// 
    /// </summary>
    ///  <example>
    ///    &lt;TestEnvironmentGroup&gt;
    ///       &lt;PropA&gt;value of property A&lt;/PropA&gt;
    ////      &lt;PropB&gt;what ever was stored in property B&lt;/PropB&gt;
    ////      &lt;PropC&gt;what ever was stored in property C&lt;/PropC&gt;
    ////    &lt;/TestEnvironmentGroup&gt;
    ////  </example>
    [XmlRootAttribute("TestEnvironmentGroup")]
    [Serializable()]
    public class TestEnvironmentGroup
    {
        /// <summary>
        /// A property
        /// </summary>
        [XmlElementAttribute("PropA")]
        public string PropA { get; set; }

        /// <summary>
        /// A property
        /// </summary>
        [XmlElementAttribute("PropB")]
        public string PropB { get; set; }

        /// <summary>
        /// A property
        /// </summary>
        [XmlElementAttribute("PropC")]
        public string PropC { get; set; }

        /// <summary>
        /// Another property
        /// </summary>
        [XmlElementAttribute("Numeric1")]
        public double Numeric1 { get; set; }
        
        /// <summary>
        /// default constructor required by serialisation
        /// </summary>
        public TestEnvironmentGroup()
        {
        }

        /// <summary>
        /// Here is a potentially useful constructor
        /// </summary>
        /// <param name="a">This becomes PropA</param>
        /// <param name="b">This becomes PropB</param>
        /// <param name="c">This becomes PropC</param>
        /// <param name="d">This becomes Numeric1</param>
        public TestEnvironmentGroup(string a, string b, string c, double d)
        {
            // Arguments are taken by position, so swapping a and b swaps the PropA and PropB
            // elements in the written XML. When XML is read back, an element that is missing
            // leaves its property at its default: null for the strings and 0 for Numeric1.
            PropA = a;
            PropB = b;
            PropC = c;
            Numeric1 = d;
        }
        
    }
}
