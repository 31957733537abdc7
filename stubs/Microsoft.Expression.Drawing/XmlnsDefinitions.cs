// Stand-in for Blend's drawing shapes (not served by any registry): maps Blend's drawing XAML namespace to these plain classes.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Shapes")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Media")]
[assembly: XmlnsPrefix("http://schemas.microsoft.com/expression/2010/drawing", "ed")]
