// Stand-in for Microsoft.AspNet.Web.Optimization (System.Web.Optimization), which is not served here.
// It keeps the bundles that BundleConfig registers and renders them as the real package does with
// optimizations off: one tag per included file that exists, in the order given.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Hosting;

namespace System.Web.Optimization
{
    public class Bundle
    {
        private readonly List<string> _files = new List<string>();

        public Bundle(string virtualPath)
        {
            Path = virtualPath;
        }

        public string Path { get; private set; }

        public virtual Bundle Include(params string[] virtualPaths)
        {
            _files.AddRange(virtualPaths);
            return this;
        }

        /// <summary>The included files that exist under the site root; a missing file is left out.</summary>
        public IEnumerable<string> ExistingFiles()
        {
            return _files.Where(f =>
            {
                var physical = HostingEnvironment.MapPath(f);
                return physical != null && File.Exists(physical);
            });
        }
    }

    public class ScriptBundle : Bundle
    {
        public ScriptBundle(string virtualPath) : base(virtualPath) { }
    }

    public class StyleBundle : Bundle
    {
        public StyleBundle(string virtualPath) : base(virtualPath) { }
    }

    public class BundleCollection : IEnumerable<Bundle>
    {
        private readonly List<Bundle> _bundles = new List<Bundle>();

        public void Add(Bundle bundle)
        {
            _bundles.RemoveAll(b => string.Equals(b.Path, bundle.Path, StringComparison.OrdinalIgnoreCase));
            _bundles.Add(bundle);
        }

        public Bundle GetBundleFor(string virtualPath)
        {
            return _bundles.FirstOrDefault(b => string.Equals(b.Path, virtualPath, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerator<Bundle> GetEnumerator() { return _bundles.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public static class BundleTable
    {
        private static readonly BundleCollection _bundles = new BundleCollection();

        public static BundleCollection Bundles { get { return _bundles; } }

        public static bool EnableOptimizations { get; set; }
    }

    public static class Scripts
    {
        public static IHtmlString Render(params string[] paths)
        {
            return Tags.Render(paths, "<script src=\"{0}\"></script>");
        }
    }

    public static class Styles
    {
        public static IHtmlString Render(params string[] paths)
        {
            return Tags.Render(paths, "<link href=\"{0}\" rel=\"stylesheet\"/>");
        }
    }

    internal static class Tags
    {
        internal static IHtmlString Render(string[] paths, string format)
        {
            var html = new StringBuilder();
            foreach (var path in paths)
            {
                var bundle = BundleTable.Bundles.GetBundleFor(path);
                var files = bundle != null ? bundle.ExistingFiles() : new[] { path };
                foreach (var file in files)
                {
                    var url = file.StartsWith("~") ? VirtualPathUtility.ToAbsolute(file) : file;
                    html.AppendLine(string.Format(format, HttpUtility.HtmlAttributeEncode(url)));
                }
            }
            return new HtmlString(html.ToString());
        }
    }
}
