using System.Windows;

namespace ComposableRibbon
{
    /// <summary>
    /// The shared styles of the ribbon's tools, looked up by key. The theme file that held them is
    /// not among the sources, so the dictionary starts blank: a missing key gives null and the
    /// tool keeps its default style.
    /// </summary>
    public static class WpfThemesResource
    {
        static readonly ResourceDictionary _kaxaml = new ResourceDictionary();

        public static ResourceDictionary Kaxaml
        {
            get { return _kaxaml; }
        }
    }
}
