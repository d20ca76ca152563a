/*
 * Wraps the current ASP.NET request for grid and form handlers. The constructor captures
 * HttpContext.Current into Context and, when a json field is posted, unpacks it into JsonModel,
 * Action and KeyId. GetFormModel and GetFormValue then turn JsonModel, or single form and query
 * values, into typed objects. The paging, sorting, filter and chart properties instead read
 * HttpContext.Current on every access, and each returns a default when there is no request.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EVMETOR.Core.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;

namespace AlvaTo.Models
{
    [Serializable]
    public class WebRequestModel
    {
        /// <summary>
        /// 客户端的ip地址
        /// </summary>
        public string ClientIp
        {
            get
            {
                // ClientIp uses the Context captured at construction, not the current one, so an
                // instance built with no request returns "unknown" for its whole life.
                if (Context == null)
                {
                    return "unknown";
                }
                // The X-Forwarded-For header is preferred and returned unchanged. Behind several
                // proxies it can hold a comma-separated list of addresses rather than one.
                string ip = Context.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                if (ip == null || ip == String.Empty)
                {
                    ip = Context.Request.ServerVariables["REMOTE_ADDR"];
                }
                if (ip == null || ip == String.Empty)
                {
                    // This is the last fallback, used when both server variables are null or
                    // empty.
                    ip = Context.Request.UserHostAddress;
                }
                return ip;
            }
        }

        /// <summary>
        /// Easyui datagrid的数据过滤条件
        /// </summary>
        public String Filter
        {
            get
            {
                // Reads HttpContext.Current on each access rather than the captured Context. When
                // the filter parameter is absent, the request indexer yields null, not
                // String.Empty.
                var httpContext = HttpContext.Current;
                if (httpContext == null)
                {
                    return String.Empty;
                }
                return httpContext.Request["filter"];
            }
        }

        /// <summary>
        /// Easyui datagrid的当前页码
        /// </summary>
        public int PageIndex
        {
            get
            {
                var pageIndex = 1;
                var httpContext = HttpContext.Current;
                if (httpContext == null)
                {
                    return pageIndex;
                }
                // Any integer that parses is returned as is, including 0 or negatives. Text that
                // does not parse falls back to 1: page=3 gives 3, while page=abc or no page gives
                // 1.
                if (Int32.TryParse(httpContext.Request["page"], out pageIndex))
                {
                    return pageIndex;
                }
                return 1;
            }
        }

        /// <summary>
        /// Easyui datagrid的每页数据数量
        /// </summary>
        public int PageSize
        {
            get
            {
                var size = 20;
                var httpContext = HttpContext.Current;
                if (httpContext == null)
                {
                    return size;
                }
                // The same rule applies with a default of 20: rows=50 gives 50, rows=x or no rows
                // gives 20, and no upper bound is applied.
                if (Int32.TryParse(httpContext.Request["rows"], out size))
                {
                    return size;
                }
                return 20;
            }
        }

        /// <summary>
        /// grid列表数据总数
        /// </summary>
        public int TotalRecordCount { get; set; }

        /// <summary>
        /// 列表数据排序方式
        /// </summary>
        public String Sort
        {
            get
            {
                var httpContext = HttpContext.Current;
                if (httpContext == null)
                {
                    return String.Empty;
                }
                // Sort and Order return the raw sort and order request values unchanged, or null
                // when they are absent.
                return httpContext.Request["sort"];
            }
        }

        /// <summary>
        /// 列表数据排序字段
        /// </summary>
        public String Order
        {
            get
            {
                var httpContext = HttpContext.Current;
                if (httpContext == null)
                {
                    return String.Empty;
                }
                return httpContext.Request["order"];
            }
        }

        /// <summary>
        /// 统计图表类型 [line 线状图|ColumnBasic 柱状图|pie 扇形图 ]
        /// </summary>
        public String ChartType
        {
            get
            {
                var httpContext = HttpContext.Current;
                if (httpContext == null)
                {
                    return String.Empty;
                }
                // The value is passed through as sent; nothing here limits it to the chart types
                // named above.
                return httpContext.Request["chartType"];
            }
        }

        /// <summary>
        /// 统计图表的X轴
        /// </summary>
        public String ChartX
        {
            get
            {
                var httpContext = HttpContext.Current;
                if (httpContext == null)
                {
                    return String.Empty;
                }
                return httpContext.Request["x"];
            }
        }

        /// <summary>
        /// 统计图表的Y轴
        /// </summary>
        public String ChartY
        {
            get
            {
                var httpContext = HttpContext.Current;
                if (httpContext == null)
                {
                    return String.Empty;
                }
                return httpContext.Request["y"];
            }
        }

        /// <summary>
        /// 统计图表的Y轴标题
        /// </summary>
        public String ChartYTitle
        {
            get
            {
                var httpContext = HttpContext.Current;
                if (httpContext == null)
                {
                    return String.Empty;
                }
                return httpContext.Request["yTitle"];
            }
        }

        /// <summary>
        /// 获取web查询条件
        /// </summary>
        /// <returns></returns>
        public IList<CondictionRule> GetCondictionRules()
        {
            // An absent or empty filter returns null, not an empty list, so callers must handle
            // null.
            if (String.IsNullOrEmpty(Filter))
            {
                return null;
            }
            var jsonSetting = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore };
            // The filter must be a JSON array of rule objects. Null members are skipped, and
            // malformed JSON makes Json.NET throw out of this method.
            var condictions = JsonConvert.DeserializeObject<IList<CondictionRule>>(Filter, jsonSetting);
            return condictions;
        }

        /// <summary>
        /// 客户端提交的表单数据的KeyId属性
        /// </summary>
        public Object KeyId { get; set; }

        /// <summary>
        /// 客户端提交的表单动作
        /// </summary>
        public FormAction Action { get; set; }

        /// <summary>
        /// 客户端表单元素中，json属性对应的模型
        /// </summary>
        public string JsonModel { get; set; }

        /// <summary>
        /// 请求所属菜单Id
        /// </summary>
        public string MenuId
        {
            get
            {
                // "0" is the default both when there is no request and when menuId is absent.
                string menuId = "0";
                var httpContext = HttpContext.Current;
                if (httpContext == null)
                {
                    return menuId;
                }
                if(httpContext.Request["menuId"] == null)
                {
                    return menuId;
                }
                // Surrounding whitespace is trimmed, so " 12 " becomes "12".
                return httpContext.Request["menuId"].ToString().Trim();
            }
        }

        /// <summary>
        /// 获取请求中的表单模型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetFormModel<T>() where T : class
        {
            //如果表单元素不含有json的名称，则需要客户端将前端表单所收集的数据全部以josn字符的形式保存到隐藏的json文本框中，而在
            //服务端解析出isoo数据。
            if (string.IsNullOrEmpty(this.JsonModel))
            {
                //获取表单数据
                var httpContext = HttpContext.Current;
                // This is reached only when JsonModel is empty. Without a request there is nothing
                // to read, so null is returned.
                if (httpContext == null)
                {
                    return null;
                }
                //获取表单序列化后的数据
                var jsonEntity = httpContext.Request["json"];
                //解码
                jsonEntity = HttpUtility.UrlDecode(jsonEntity);
                var jsonSetting = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore };
                //json数据 会自动根据json字符的结构来进行序列化
                var formModel = JsonConvert.DeserializeObject<JObject>(jsonEntity, jsonSetting);
                // The extracted jsonEntity string is stored in JsonModel, so later calls on the
                // same instance skip the re-read. The posted json must contain a jsonEntity
                // member.
                JsonModel = formModel["jsonEntity"].ToObject<string>();//json数据会自动根据json字符的结构来进行序列化
            }

            try
            {
                // DateTimeZoneHandling.Utc makes Json.NET convert parsed DateTime values to UTC.
                // For example, 08:00 with a +08:00 offset becomes 00:00 UTC.
                var obj = JsonConvert.DeserializeObject<T>(this.JsonModel, new JsonSerializerSettings() { DateTimeZoneHandling = DateTimeZoneHandling.Utc });
                return obj;
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        public T GetFormModel<T>(string key)
        {
            // A null, empty or whitespace key gives default(T) without touching the request.
            if (string.IsNullOrWhiteSpace(key))
                return default(T);
            //获取表单数据
            //获取表单序列化后的数据
            var jsonEntity = Context.Request["json"];
            //解码
            jsonEntity = HttpUtility.HtmlDecode(jsonEntity);
            // Unlike the parameterless overload, this one always rereads the json field from the
            // captured Context and ignores JsonModel. It also HTML-decodes the field rather than
            // URL-decoding it.
            var jsonSetting = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore };
            //json数据 会自动根据json字符的结构来进行序列化
            var formModel = JsonConvert.DeserializeObject<JObject>(jsonEntity, jsonSetting);
            //解析出表单数据
            var josnEntity = formModel["jsonEntity"].ToString();
            // The jsonEntity text must itself be a JSON object; the key is then looked up in it.
            var jmodel = JsonConvert.DeserializeObject<JObject>(josnEntity, jsonSetting);
            JToken obj;
            if (!jmodel.TryGetValue(key, out obj))
                return default(T);
            // A key absent from the model returns default(T) above.
            var jsonString = obj.ToString();
            T result;
            try
            {
                //字符串类型特循
                if (typeof(T) == typeof(string))
                {
                    // For string, the token's text is returned directly instead of going through
                    // JSON deserialization.
                    return (T)Convert.ChangeType(jsonString, typeof(T));
                }
                // Other types are deserialized from the token's JSON text, with dates converted to
                // UTC as in the parameterless overload.
                result = JsonConvert.DeserializeObject<T>(jsonString, new JsonSerializerSettings() { DateTimeZoneHandling = DateTimeZoneHandling.Utc });
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        public T GetFormValue<T>(string key)
        {
            // Form values win over query string values when both carry the key. The Contains test
            // on AllKeys is case-sensitive, so a key that differs only in case is treated as
            // absent.
            if (Context.Request.Form.AllKeys.Contains(key))
            {
                string jsonString = Context.Request.Form[key];
                //字符串类型的特殊处理
                if (typeof(T) == typeof(string))
                {
                    return (T)Convert.ChangeType(jsonString, typeof(T));
                }

                if (typeof(T) == typeof(DateTime))
                {
                    var jsSerializer = new JavaScriptSerializer();
                    // DateTime goes through JavaScriptSerializer rather than Json.NET, so the
                    // value must be in a format that serializer accepts.
                    var dt = jsSerializer.ConvertToType<DateTime>(jsonString);
                    return (T)Convert.ChangeType(dt, typeof(T));
                }

                try
                {
                    // Everything else is read as JSON: "5" for an int gives 5, while "abc" makes
                    // Json.NET throw.
                    var obj = JsonConvert.DeserializeObject<T>(jsonString, new JsonSerializerSettings() { DateTimeZoneHandling = DateTimeZoneHandling.Utc });
                    return obj;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else if (Context.Request.QueryString.AllKeys.Contains(key))
            {
                // This is reached only when the form lacks the key; the same three cases apply to
                // the query string value.
                string jsonString = Context.Request.QueryString[key];
                //字符串类型的特殊处理
                if (typeof(T) == typeof(string))
                {
                    return (T)Convert.ChangeType(jsonString, typeof(T));
                }

                if (typeof(T) == typeof(DateTime))
                {
                    var jsSerializer = new JavaScriptSerializer();
                    var dt = jsSerializer.ConvertToType<DateTime>(jsonString);
                    return (T)Convert.ChangeType(dt, typeof(T));
                }

                try
                {
                    var obj = JsonConvert.DeserializeObject<T>(jsonString, new JsonSerializerSettings() { DateTimeZoneHandling = DateTimeZoneHandling.Utc });
                    return obj;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            // A key found in neither collection gives default(T), for example 0 for int and null
            // for string.
            return default(T);
        }

        /// <summary>
        /// Set once in the constructor; it is null when the model is created outside a request.
        /// </summary>
        public HttpContext Context { get; private set; }

        public WebRequestModel()
        {
            Context = HttpContext.Current;
            if (this.Context != null)
            {
                //获取表单序列化后的数据
                var jsonEntity = this.Context.Request["json"];
                // Without a json field, JsonModel, Action and KeyId keep their defaults, and
                // GetFormModel<T>() will later try to read the field itself.
                if (!string.IsNullOrWhiteSpace(jsonEntity))
                {
                    var jsonSetting = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore };
                    //json数据 会自动根据json字符的结构来进行序列化
                    var formModel = JsonConvert.DeserializeObject<JObject>(jsonEntity, jsonSetting);
                    // The outer JSON wraps the model as a string in jsonEntity, and that string,
                    // not an object, becomes JsonModel.
                    this.JsonModel = formModel["jsonEntity"].ToObject<string>();//json数据会自动根据json字符的结构来进行序列化

                    if (formModel.Property("action") != null)
                    {
                        // Enum.Parse ignores case here and throws on an action name FormAction
                        // does not define.
                        this.Action = (FormAction)Enum.Parse(typeof(FormAction), formModel["action"].ToObject<string>(), true);
                    }
                    if (formModel.Property("keyid") != null)
                    {
                        // KeyId keeps whatever CLR type Json.NET picks for the keyid value, so
                        // callers must convert it before comparing.
                        this.KeyId = formModel["keyid"].ToObject<object>();//json数据会自动根据json字符的结构来进行序列化
                    }
                }
            }
        }


        public string GetActionName()
        {
            // Maps the parsed Action to a Chinese label; any value not listed below gives
            // "unknown".
            switch (this.Action)
            {
                case FormAction.Add:
                    return "添加";
                case FormAction.Delete:
                    return "删除";
                case FormAction.Update:
                    return "修改";
                case FormAction.Audit:
                    return "审核";
                case FormAction.UnAudit:
                    return "反审核";
                default:
                    return "unknown";
            }
        }
    }
}
