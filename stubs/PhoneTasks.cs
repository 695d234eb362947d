// Stand-in for Windows Phone 7 Microsoft.Phone.Tasks launchers: they print what would open.
using System;

namespace Microsoft.Phone.Tasks
{
    public enum MarketplaceContentType { Applications }

    public class MarketplaceDetailTask
    {
        public MarketplaceContentType ContentType { get; set; }
        public void Show() { Console.WriteLine("[MarketplaceDetailTask] would open the {0} detail page", ContentType); }
    }

    public class WebBrowserTask
    {
        public Uri Uri { get; set; }
        public void Show() { Console.WriteLine("[WebBrowserTask] would open {0}", Uri); }
    }
}
