/*
 * Immutable window settings for a browser, made of a title plus height and width. When only a
 * title is given, the size defaults to 625 high by 900 wide.
 */
namespace Caltevia.Empower.DataClient.Sync.Models.WebBrowser
{
    public class WebBrowserOptions
    {
        public WebBrowserOptions(string title)
        {
            Title = title;
            Height = 625;
            Width = 900;
        }

        public WebBrowserOptions(string title, int height, int width)
        {
            Title = title;
            Height = height;
            Width = width;
        }

        public string Title { get; }

        public int Height { get; }

        public int Width { get; }
    }
}
