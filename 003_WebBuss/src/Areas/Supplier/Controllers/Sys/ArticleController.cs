/*
 * Serves the supplier area's article pages and JSON endpoints, and sends all data work to the
 * injected IArticleService. View actions render a view of the service result, and data actions
 * serialize that result with Utility.ToJson and return it as a string. Edit sends an article with
 * ArticleStatus "1" on to Detail instead of the edit form. Detail records a read note before
 * loading the article when the current user's OperClass is "1". Save reads the form's action and
 * calls add, update, submit or delete.
 */
using System.Web.Mvc;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Article;
using WebBuss.App_Start;
using AlvaTo.Supplier.Article;
using AlvaTo.Models;
using AlvaTo.Utils;
using System.Collections.Generic;
using MimeLio;

namespace WebBuss.Areas.Supplier.Controllers.Sys
{
    [EVMETORAuthorize]
    public class ArticleController : BaseController
    {
        /// <summary>
        /// Set once by the constructor and used by every action; the controller keeps no other
        /// state.
        /// </summary>
        private IArticleService _service;

        public ArticleController(IArticleService service)
        {
            this._service = service;
        }

        public ActionResult Index()
        {
            return View();
        }

        public ActionResult Edit(string id)//编辑界面
        {
            var result = _service.GetArticleInfo(id);
            // The check comes before the view is returned, so an article with status "1" never
            // reaches the edit form; the same id is passed on to Detail.
            if(result.ArticleStatus == "1")
            {
                //公告已发送，不允许修改
                return Redirect("/Supplier/Sys/Article/Detail?id="+id);
            }
            return View(result);
        }

        public ActionResult List()
        {
            return View();
        }

        public string GetList()
        {
            var request = new WebRequestModel();
            // The service's report model is serialized whole, so the client gets exactly its
            // fields.
            ReportResponseModel allList = _service.FindData(WebRequestToQueryModel(request));
            var jsonString = Utility.ToJson(allList);
            return jsonString;
        }

        public ActionResult Detail(string id)
        {
            // Stored in ViewData for the view and also used by the check below; Equals matches
            // only when OperClass holds the string "1".
            ViewData["operClass"] = EVMETORContext.Current.CurrentUser.OperClass;
            //如果登录对象为服务公司，方法则返回为空
            if (ViewData["operClass"].Equals("1"))
            {
                // The read note is written before the article is fetched, so it exists by the time
                // the detail view renders.
                _service.AddReadNote(id);
            }
            var result = _service.GetArticleInfo(id);
            return View(result);
        }

        public string GetReadList(string id)
        {
            var request = new WebRequestModel();
            var list = _service.GetReadList(request);
            // TotalRecordCount is read after GetReadList returns, so the total is whatever the
            // service set on the request during the call.
            var viewModel = new { totalCount = request.TotalRecordCount, items = list };
            var jsonString = Utility.ToJson(viewModel);
            return jsonString;
        }
        public string GetNoReadList()
        {
            //服务公司未读取数量
            var request = new WebRequestModel();
            var list = _service.GetNoReadList();
            var jsonString = Utility.ToJson(list);
            return jsonString;
        }
        [ValidateInput(false)]
        [HttpPost]
        public string Save()
        {
            WebResponseModel response = null;
            var request = new WebRequestModel();
            var model = request.GetFormModel<ArticleModel>();
            switch (request.Action)
            {
                case FormAction.Add:
                    response = _service.AddArticle(model);
                    break;
                case FormAction.Update:
                    response = _service.UpdateArticle(model);
                    break;
                case FormAction.Submit:
                    // KeyId becomes an int here: a key of "15" gives ArticleId 15, and text that
                    // is not a number makes int.Parse throw FormatException.
                    response = _service.SubmitArticle(new ArticleModel { ArticleId = int.Parse(request.KeyId.ToString()) });
                    break;
                case FormAction.Delete:
                    response = _service.DelArticle(new ArticleModel { ArticleId = int.Parse(request.KeyId.ToString()) });
                    break;
                // Any other action gets a failed response with an "unknown operation" message
                // instead of an exception.
                default:
                    response = new WebResponseModel()
                    {
                        Success = false,
                        Message = "未知操作!"
                    };
                    break;
            }
            // The response's ToString output is the body written back to the client.
            return response.ToString();
        }
    }
}
