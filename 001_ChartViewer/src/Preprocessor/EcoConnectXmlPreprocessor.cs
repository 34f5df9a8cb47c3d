/*
 * Turns a product's visualisation template into a BandedChart. GetProcessedTemplateForEcProduct
 * builds a ParameterPackage from the product summary and loads the template XML from the product
 * service, or from a local file when DebugInputXml is set. PreprocessTemplate then replaces each
 * "{key}" placeholder declared in the template's parameter list with its value, and
 * DeserializeChart reads the result with XmlSerializer. SerializeChart goes the other way and
 * returns indented XML. Failures are logged through the ILoggingService from the service locator,
 * when one is registered, and rethrown to the caller.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml.Linq;
using System.Xml.Serialization;
using EcChartDefinition;
using EcChartDefinition.Arguments;
using EcoConnectProductSvc;
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Practices.ServiceLocation;
using ECCommonProduct = Dalveno.EcoConnect2.ECCommonProduct;
using ECCommonServices = Dalveno.EcoConnect2.ECCommonServices;
using Mouse = System.Windows.Input.Mouse;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBox = System.Windows.MessageBox;


namespace ChartViewer.Preprocessor
{
    public class EcoConnectXmlPreprocessor
    {

        /// <summary>
        /// Runs fetch, substitution and deserialization in that order; an exception from any step
        /// is logged here and rethrown unchanged.
        /// </summary>
        public async Task<BandedChart> ChartForEcProduct(
            ECCommonProduct.Model.ProductSummary ps)
        {
            try
            {
                string xml = await GetProcessedTemplateForEcProduct(ps);
                return DeserializeChart(xml);
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ECCommonServices.Logging.ILoggingService>()
                    ?.LogException(ex, "Error loading visualisation template xml.");
                throw;
            }
        }

        /// <summary>
        /// Deserializes the text as given, with no substitution, so any "{key}" placeholder left in
        /// it stays literal.
        /// </summary>
        public BandedChart ChartFromTemplate(string template)
        {
            try
            {
                return DeserializeChart(template);
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ECCommonServices.Logging.ILoggingService>()
                    ?.LogException(ex, "Error loading visualisation template xml.");
                throw;
            }
        }

        /// <summary>
        /// When true, the template is read from a fixed local path instead of the product service;
        /// if that file does not exist, the template text stays empty.
        /// </summary>
        public bool DebugInputXml { get; set; }

        public async Task<string> GetProcessedTemplateForEcProduct(
            ECCommonProduct.Model.ProductSummary ps)
        {
            ParameterPackage pkg = ParamsFromProductSummary(ps);

            string xml = "";

            if (DebugInputXml)
            {
                string epath = @"w:\chartdev\input.xml";
                if (File.Exists(epath))
                {
                    xml = File.ReadAllText(epath);
                }

            }
            else
            {

                // Can show an error dialog and throw before any substitution happens.
                xml = await GetXmlDefinition(ps);
            }
            
            return PreprocessTemplate(xml, pkg, ps);
        }

        /// <summary>
        /// Same as ChartFromTemplate, but an exception reaches the caller without being logged
        /// here.
        /// </summary>
        public BandedChart ChartFromReadyXml(string xml)
        {
            return DeserializeChart(xml);
        }

        /// <summary>
        /// Serializes ParamsFromProductSummary calls made on the same instance.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Builds the substitution values: ProductName, ProductShortName and LocationName for every
        /// product. A composite then gets one ECP_&lt;mnemonic&gt; entry per contained product,
        /// holding that product's id, and a plain product gets a single ECP_product_id. For
        /// example, a composite holding mnemonics "pump" and "tank" yields ECP_pump and ECP_tank.
        /// </summary>
        private ParameterPackage ParamsFromProductSummary(ECCommonProduct.Model.ProductSummary ps)
        {
            lock (_lock)
            {
                ParameterPackage pkg = new ParameterPackage();
                pkg.AddParameter("ProductName", ps.Name);
                pkg.AddParameter("ProductShortName", ps.ShortName);
                pkg.AddParameter("LocationName", ps.Location?.Name);

                if (ps is ECCommonProduct.Model.CompositeProductSummary cps)
                {
                    foreach (ECCommonProduct.Model.ContainedProduct cp in cps.ContainedProducts)
                    {
                        // Contained products with a blank mnemonic get no key.
                        if (!string.IsNullOrWhiteSpace(cp.Mnemonic))
                        {
                            string key = "ECP_" + cp.Mnemonic;
                            string val = cp.Summary.ProductId.ToString();

                            // AddParameter would throw on a repeated key, so a second contained
                            // product with the same mnemonic is only logged, and the first id is
                            // kept.
                            if (pkg.HasParameter(key))
                            {
                                ServiceLocator.Current.GetInstance<ECCommonServices.Logging.ILoggingService>()
                                    ?.LogError($"{key} existed already");
                            }
                            else
                            {
                                pkg.AddParameter(key, val);
                            }
                        }
                    }
                }
                else
                {
                    pkg.AddParameter("ECP_product_id", ps.ProductId.ToString());
                }

                return pkg;
            }
        }


        public async Task<string> GetXmlDefinition(ECCommonProduct.Model.ProductSummary ps)
        {
            // Both a missing visualisation id and a null reply from the service show a dialog and
            // then throw, which stops the chart load.
            if (!ps.DefaultVisualisationId.HasValue)
            {
                var message = "No visualisation template defined.";
                DisplayErrorMessage(message);
                throw new Exception(message);
            }

            long visId = ps.DefaultVisualisationId.Value;
            string templateXml = null;
            templateXml = await EcoConnectProductService.GetVisualizationTemplateById(visId);

            if (templateXml == null)
            {
                var message = $"No visualisation template found for Id={visId}";
                DisplayErrorMessage(message);
                throw new Exception(message);
            }

            return templateXml;
        }

        private void DisplayErrorMessage(string message)
        {

            // Clears any override cursor so the modal dialog appears with the normal pointer.
            Mouse.OverrideCursor = null;
            ModernDialog.ShowMessage(message, "Error finding visualisation template", MessageBoxButton.OK);

        }

        // Replaces templated params with their actual values
        public string PreprocessTemplate(string template, ParameterPackage pkg, ECCommonProduct.Model.ProductSummary       productSummary)
        {
            try
            {
                string workingTemplate = template;

                // Parameter declarations are read from the unsubstituted template, while the
                // replacements below run over the whole text, the parameter list included.
                ParamSet paramsXmlContent = DeserializeParams(template);

                foreach (EcChartDefinition.Arguments.InputParam param in paramsXmlContent.InputParams)
                {
                    string key = param.Key;

                    string value = "";

                    // Each value is resolved in this order: the package value, then the declared
                    // default unless it is missing or the literal "{null}", then an empty string
                    // for optional parameters. A required parameter with none of these aborts the
                    // whole template, after the contained mnemonics of a composite product are
                    // logged.
                    if (pkg.HasParameter(key))
                    {
                        value = pkg.FindParameter(key);
                    }
                    else if (param.Default != null && param.Default != "{null}")
                    {
                        value = param.Default;
                    }
                    else if (param.Optional)
                    {
                        value = "";
                    }
                    else
                    {
                        if (productSummary is ECCommonProduct.Model.CompositeProductSummary cps)
                        {
                            
                            string cpString = string.Join(",",
                                cps.ContainedProducts.Select(c => c.Mnemonic).ToList());

                            ServiceLocator.Current.GetInstance<ECCommonServices.Logging.ILoggingService>()
                                ?.LogError($"Error getting arguments from visualization template, product id [{cps.ProductId}]: {cps.ContainedProducts.Count} contained products {cpString}");
                        }
                        throw new Exception($"Parameter {key} not found in arg list.");
                    }

                    string keyValue = "{" + key + "}";

                    // Values are XML-escaped before insertion, so a product named "A & B" is
                    // written as "A &amp; B" and cannot break the markup; every occurrence of
                    // "{key}" is replaced.
                    workingTemplate = workingTemplate.Replace(keyValue, System.Security.SecurityElement.Escape(value));
                }

                return workingTemplate;
            }
            catch (Exception ex)
            {
                throw;
            }
        }  



        public string SerializeChart(BandedChart toSerialize)
        {
            // The serializer is built from the runtime type, so a subclass of BandedChart is
            // written with its own members.
            XmlSerializer serializer = new XmlSerializer(toSerialize.GetType());

            // Use encoding
            StringBuilder sb = new StringBuilder();
            // A plain StringWriter reports UTF-16, which the serializer would put in the XML
            // declaration; this writer reports UTF-8 instead.
            using (TextWriter writer = new EncodingStringWriter(sb, Encoding.UTF8))
            {
                // The text is then parsed by XElement and rendered again, which indents it and
                // leaves out the XML declaration.
                serializer.Serialize(writer, toSerialize);
            }

            // Parse XML in order to format it nicely
            return XElement.Parse(sb.ToString()).ToString();
        }

        /// <summary>
        /// Deserializes only the parameter section of a template, not the chart itself, so the rest
        /// of the template does not need to be valid for the ParamSet type.
        /// </summary>
        public ParamSet DeserializeParams(string template)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ParamSet));
                ParamSet contentXml = null;

                // A template saved from a chart definition holds its parameters as <InputParamList>.
                string tag = template.Contains("<InputParams>") ? "InputParams" : "InputParamList";
                // The section runs from the first opening tag to the end of the last closing tag;
                // a template with no opening tag returns a new ParamSet without reading anything.
                int start = template.IndexOf("<" + tag + ">", StringComparison.Ordinal);
                if (start < 0)
                    return new ParamSet();
                int endOfTag = template.LastIndexOf("</" + tag + ">", StringComparison.Ordinal) + ("</" + tag + ">").Length;
                int templateSize = endOfTag - start;


                StringBuilder xmlBuilder = new StringBuilder();
                // Wraps the section in a ParamSet root and renames both its opening and closing
                // tags to InputParams, because the Replace matches "InputParamList>" in each. For
                // example, "<InputParamList><InputParam .../></InputParamList>" becomes "<ParamSet
                // ...><InputParams><InputParam .../></InputParams></ParamSet>".
                xmlBuilder.Append(
                    "<?xml version = \"1.0\" encoding = \"utf-8\" ?>\r\n" +
                    "<ParamSet " +
                    "xmlns:xsi = \"http://www.w3.org/2001/XMLSchema-instance\" " +
                    "xmlns:xsd = \"http://www.w3.org/2001/XMLSchema\" >" +
                    template.Substring(start, templateSize).Replace(tag + ">", "InputParams>") +
                    "\r\n</ParamSet>"
                );

                string xmlSource = xmlBuilder.ToString();

                using (var reader = new System.IO.StringReader(xmlSource))
                {
                    contentXml = (ParamSet)serializer.Deserialize(reader);
                }

                return contentXml;
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ECCommonServices.Logging.ILoggingService>()
                    ?.LogException(ex, "Error loading template xml.");
                throw;
            }
        }

        public BandedChart DeserializeChart(string xmlSource)
        {
            try
            {
                // Text that is not a BandedChart document makes Deserialize throw; the exception
                // is logged below and rethrown.
                XmlSerializer serializer = new XmlSerializer(typeof(BandedChart));
                BandedChart contentXml = null;


                using (var reader = new System.IO.StringReader(xmlSource))
                {
                    contentXml = (BandedChart)serializer.Deserialize(reader);
                }

                return contentXml;
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ECCommonServices.Logging.ILoggingService>()
                    ?.LogException(ex, "Error loading template xml.");
                throw;
            }
        }
    }

    /// <summary>
    /// A StringWriter whose Encoding property returns the encoding given to its constructor; the
    /// characters still go into the StringBuilder, and only the reported encoding changes.
    /// </summary>
    public class EncodingStringWriter : StringWriter
    {
        private readonly Encoding _encoding;

        public EncodingStringWriter(StringBuilder builder, Encoding encoding)
            : base(builder)
        {
            _encoding = encoding;
        }

        public override Encoding Encoding => _encoding;
    }
}
