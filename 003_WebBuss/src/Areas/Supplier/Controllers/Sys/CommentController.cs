/*
 * Serves article comments: GetCommentList returns one page of comments with its total as JSON, and
 * Save adds a comment from the posted form through the injected ICommentService.
 */
using System.Web.Mvc;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Article;
using WebBuss.App_Start;
using AlvaTo.Supplier.Article;
using AlvaTo.Models;
using AlvaTo.Utils;

namespace WebBuss.Areas.Supplier.Controllers.Sys
{
    [EVMETORAuthorize]
    public class CommentController : BaseController
    {
        private ICommentService _service;

        public CommentController(ICommentService service)
        {
            this._service = service;
        }

        public ActionResult Index()
        {
            return View();
        }

        public string GetCommentList(string id)
        {
            var request = new WebRequestModel();
            var list = _service.GetCommentList(request);
            // The total is read from the request after the service call, so it holds whatever
            // GetCommentList set there.
            var viewModel = new { totalCount = request.TotalRecordCount, items = list };
            var jsonString = Utility.ToJson(viewModel);
            return jsonString;
        }

        [HttpPost]
        public string Save()
        {
            WebResponseModel response = null;
            var request = new WebRequestModel();
            var model = request.GetFormModel<ArticleCommentModel>();
            // Add is the only supported action; every other action returns Success false with an
            // "unknown operation" message.
            switch (request.Action)
            {
                case FormAction.Add:
                    response = _service.Add(model);
                    break;
                default:
                    response = new WebResponseModel()
                    {
                        Success = false,
                        Message = "未知操作!"
                    };
                    break;
            }
            return response.ToString();
        }
    }
}
