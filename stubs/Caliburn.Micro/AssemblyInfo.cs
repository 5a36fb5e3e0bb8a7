// Stand-in for Caliburn.Micro (outside library that no package registry serves), written from this program's calls.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.caliburnproject.org", "Caliburn.Micro")]
[assembly: XmlnsDefinition("http://www.caliburnproject.org", "Caliburn.Micro.Platform")]
