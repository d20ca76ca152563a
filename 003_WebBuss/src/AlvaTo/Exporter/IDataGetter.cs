/*
 * Declares a source that produces an untyped data object from an HTTP context.
 */
using System.Web;

namespace AlvaTo.Exporter
{
    public interface IDataGetter
    {
        object GetData(HttpContext context);
    }
}
