using System;
using System.Net.Http;
using System.Web.Mvc;
using MimeLio;
using Newtonsoft.Json.Linq;
using AlvaTo.Utils;
using AlvaTo.Models;
using AlvaTo.Exporter;
using log4net;
using AlvaTo.Models.BaseData;
using AlvaTo.Entities;
using AlvaTo;
using WebBuss.App_Start;
using AlvaTo.Supplier.Business;

namespace WebBuss.Controllers
{
    /*继承 Controller*/
    public class ReportController : Controller
    {
        /*客户端*/
        [SkipCheckPermission]
        public ActionResult Client()
        {
            Uri reqUrl = HttpContext.Request.Url;
            // Back to the requested URL with flag=1 added.
            return new RedirectResult(reqUrl + "&flag=1");
        }
    }
}
