// Stand-in for the AvalonEdit text editor (ICSharpCode.AvalonEdit), written for this project.
// It has only the members the project uses. This file maps the editor's XAML namespace.

using System.Windows.Markup;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]
