// Stand-in for Microsoft.AspNet.Web.Optimization (System.Web.Optimization), which is not served here.
// It keeps the bundles that BundleConfig registers (no view renders them).
using System.Collections.Generic;

namespace System.Web.Optimization
{
    public class Bundle
    {
        private readonly string _virtualPath;
        private readonly List<string> _files = new List<string>();

        public Bundle(string virtualPath)
        {
            _virtualPath = virtualPath;
        }

        /// <summary>
        /// Only stores the paths; nothing checks them or reads the files, which the library does
        /// when the bundle is built.
        /// </summary>
        public virtual Bundle Include(params string[] virtualPaths)
        {
            _files.AddRange(virtualPaths);
            return this;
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

    public class BundleCollection
    {
        private readonly List<Bundle> _bundles = new List<Bundle>();

        public void Add(Bundle bundle)
        {
            _bundles.Add(bundle);
        }
    }

    public static class BundleTable
    {
        private static readonly BundleCollection _bundles = new BundleCollection();

        public static BundleCollection Bundles { get { return _bundles; } }

        public static bool EnableOptimizations { get; set; }
    }
}
