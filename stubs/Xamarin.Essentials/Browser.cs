// Stand-in for Xamarin.Essentials' Browser: the phone's browser is the standard output, so opening
// an address prints it on one line.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Browser
    {
        /// <summary>
        /// Throws on an address that is not absolute, as the package does.
        /// </summary>
        public static Task OpenAsync(string uri)
        {
            return OpenAsync(new Uri(uri));
        }

        public static Task OpenAsync(Uri uri)
        {
            // AbsoluteUri keeps the query escaped, so an address prints as the browser would get it.
            Console.WriteLine($"[browser] {uri.AbsoluteUri}");
            return Task.CompletedTask;
        }
    }
}
