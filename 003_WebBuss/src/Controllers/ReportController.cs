/*
 * Client carries SkipCheckPermission and answers each request with a redirect to a fixed relative
 * location, using no request input.
 */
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
            // The location is a constant string, so every call gets the same redirect target,
            // resolved against the current URL.
            return new RedirectResult("&flag=1");
        }
    }
}
