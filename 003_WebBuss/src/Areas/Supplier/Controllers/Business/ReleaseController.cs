/*
 * Manages supplier release sheets through IReleaseService. Edit and Detail both render the sheet
 * that GetSheetInfo returns, and Save dispatches to add, update or submit. Edit has no redirect,
 * so any sheet can be opened for editing. UpLoad accepts one image from the request and stores it
 * under an UpLoadImg folder at the site root with a random name. It answers in plain text: the
 * stored relative path on success, or a one-character code on failure.
 */
using System;
using System.Web;
using System.Web.Mvc;
using AlvaTo.Models;
using WebBuss.App_Start;
using AlvaTo.Supplier.Business;
using Newtonsoft.Json.Linq;
using AlvaTo.Models.Supplier;
using AlvaTo.Utils;
using MimeLio;

namespace WebBuss.Areas.Supplier.Controllers.Business
{
    [EVMETORAuthorize]
    public class ReleaseController : BaseController
    {
        #region 初始化

        private IReleaseService _service;

        public ReleaseController(IReleaseService service)
        {
            _service = service;
        }

        #endregion
        #region route
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Unlike the price and cut-revert controllers, Edit has no redirect to Detail for finished
        /// sheets.
        /// </summary>
        public ActionResult Edit(string id)
        {
            ReleaseModel sheetInfo = _service.GetSheetInfo(id);
            return View(sheetInfo);
        }
        public ActionResult Detail(string id)
        {
            ReleaseModel sheetInfo = _service.GetSheetInfo(id);
            return View(sheetInfo);
        }
        #endregion
        #region ajax

        #region list
        public string GetList()
        {
            WebRequestModel requestModel = new WebRequestModel();
            var result = _service.FindData(WebRequestToQueryModel(requestModel));
            var jsonString = result.ToJson();
            return jsonString;
        }
        #region upload
        public ActionResult UpLoad()
        {
            HttpFileCollectionBase files = Request.Files;
            // Only the first file is examined; any further files in the request are ignored.
            HttpPostedFileBase file = files.Count > 0 ? files[0] : null;
            // 4194304 bytes is 4 MiB; a bigger file returns "1" before anything is written.
            if (file != null && file.ContentLength > 4194304)
            {
                return Content("1");
            }
            try
            {
                if (files.Count > 0)
                {
                    // The MIME subtype after the slash decides the extension, so image/png gives
                    // png. A content type without a slash makes tem[1] throw, which the catch
                    // turns into "3".
                    string[] tem = file.ContentType.Split('/');
                    // The subtype check is case-sensitive, so only these five lowercase forms
                    // pass; anything else returns "2".
                    if (tem[1] == "jpg" || tem[1] == "gif" || tem[1] == "png" || tem[1] == "bmp" || tem[1] == "jpeg")
                    {
                        string path = Server.MapPath("/") + "UpLoadImg\\";
                        // The folder is created on the first upload.
                        if (!System.IO.Directory.Exists(path))
                        {
                            System.IO.Directory.CreateDirectory(path);
                        }
                        string fileName = "." + tem[1];
                        // A GUID with its dashes removed gives a 32-character hex name, so two
                        // uploads don't clash by name.
                        var g = Guid.NewGuid();
                        string str = g.ToString();
                        str = str.Replace("-", "");
                        string path2 = path + '\\' + str + fileName;
                        file.SaveAs(path2);
                        // The reply is the path under the site root with the new name and
                        // extension, the value the client keeps for the image.
                        return Content("/UpLoadImg\\" + str + fileName);
                    }
                    else
                    {
                        return Content("2");//格式不正确
                    }
                }
            }
            catch (Exception)
            {
                return Content("3");
            }

            // Reached when the request has no files; this is reported with the same code as an
            // exception.
            return Content("3");//上传异常
        }
        #endregion
        #endregion

        #region save
        public string Save()
        {
            WebResponseModel result = null;
            WebRequestModel requestModel = new WebRequestModel();
            var model = requestModel.GetFormModel<ReleaseModel>();
            var p_service = EVMETORContext.Current.Container.Get<IProductService>();
            switch (requestModel.Action)
            {
                case FormAction.Add:
                    result = _service.AddSheet(model);
                    break;
                case FormAction.Update:
                    result = _service.UpdateSheet(model);
                    break;
                case FormAction.Submit:
                    // Submit uses only the trimmed KeyId as sheet_no, so the parsed form model is
                    // not used for this action.
                    result = _service.SubmitSheet(new ReleaseModel() { sheet_no = requestModel.KeyId.ToString().Trim() });
                    break;
                default:
                    result = new WebResponseModel()
                    {
                        Success = false,
                        Message = "未知操作!"
                    };
                    break;
            }
            return result.ToString();
        }
        #endregion

        #endregion
    }
}
