/*
 * Holds the address, body text and result state produced by a browser navigation, and is marked
 * serializable.
 */
using System;

namespace Caltevia.Empower.DataClient.Sync.Models.WebBrowser
{
    [Serializable]
    public class WebBrowserData
    {
        public Uri Uri { get; set; }

        public string Body { get; set; }

        public BrowserResultState State { get; set; }
    }
}
