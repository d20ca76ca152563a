/*
 * An MVC controller with no actions of its own beyond what Controller provides.
 */
using System.Web;
using System.Web.Mvc;

namespace WebBuss.Controllers
{
    public class ErrorController : Controller
    {
    }
}
