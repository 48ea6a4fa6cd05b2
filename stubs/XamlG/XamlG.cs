// Stand-in for Xamarin.Forms' XamlG build task: gives each .xaml with x:Class its x:Name fields and an
// InitializeComponent() that loads that XAML at run time through the stand-in loader.
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;

namespace XamlG
{
    [Generator]
    public class XamlGenerator : IIncrementalGenerator
    {
        private const string X = "http://schemas.microsoft.com/winfx/2009/xaml";

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var files = context.AdditionalTextsProvider
                .Where(file => file.Path.EndsWith(".xaml"))
                .Select((file, token) => file.GetText(token).ToString());

            context.RegisterSourceOutput(files, (output, xaml) =>
            {
                var root = XElement.Parse(xaml);
                var className = (string)root.Attribute(XName.Get("Class", X));
                if (className == null)
                    return;

                var dot = className.LastIndexOf('.');
                var fields = root.Descendants()
                    .Where(e => e.Attribute(XName.Get("Name", X)) != null)
                    .Select(e => new { Name = e.Attribute(XName.Get("Name", X)).Value, Type = TypeOf(e.Name) })
                    .ToList();

                var code = new StringBuilder()
                    .AppendLine("namespace " + className.Substring(0, dot))
                    .AppendLine("{")
                    .AppendLine("    partial class " + className.Substring(dot + 1))
                    .AppendLine("    {");
                foreach (var field in fields)
                {
                    // Every field is private here; x:FieldModifier, which XamlG honours, is
                    // ignored.
                    code.AppendLine("        private " + field.Type + " " + field.Name + ";");
                }
                code.AppendLine("        private void InitializeComponent()")
                    .AppendLine("        {")
                    .AppendLine("            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, @\"" + xaml.Replace("\"", "\"\"") + "\");");
                foreach (var field in fields)
                {
                    code.AppendLine("            " + field.Name + " = (" + field.Type + ")FindByName(\"" + field.Name + "\");");
                }
                code.AppendLine("        }").AppendLine("    }").AppendLine("}");

                output.AddSource(className + ".xaml.g.cs", code.ToString());
            });
        }

        /* the default xmlns is Xamarin.Forms; a clr-namespace xmlns names its own */
        private static string TypeOf(XName name)
        {
            var ns = name.NamespaceName.StartsWith("clr-namespace:") ? name.NamespaceName.Substring(14).Split(';')[0] : "Xamarin.Forms";
            return "global::" + ns + "." + name.LocalName;
        }
    }
}
