/*
 * Interceptor that lets the intercepted call run first and then checks whether it qualifies for an
 * operation log. The method must carry LogAttribute, a current user must exist, and the request
 * model must have a menu id. After that it fetches the operator's menus from ISOperatorService.
 */
using EVMETOR.Core;
using EVMETOR.Core.Data;
using System.ComponentModel;
using System.Reflection;
using AlvaTo;
using AlvaTo.Models.Sys;
using AlvaTo.Models;

using Castle.DynamicProxy;
using AlvaTo.Supplier.Sys;

namespace MimeLio.DependencyManagement {
    public class BusinessOperationLogger : IInterceptor {
        public BusinessOperationLogger() {
        }
        public void Intercept(IInvocation invocation) {
            invocation.Proceed();

            var attrib = invocation.Method.GetCustomAttribute<LogAttribute>(false);
            if (attrib == null) {
                return;
            }

            OperatorModel user = EVMETORContext.Current.CurrentUser;
            if (user == null) {
                return;
            }

            var wr = new AlvaTo.Models.WebRequestModel();
            if (string.IsNullOrWhiteSpace(wr.MenuId)) {
                return;
            }

            var operSvr = EVMETORContext.Current.Container.Get<ISOperatorService>();
            var menu = operSvr.GetOperatorMenus(string.Empty);
        }

        /// <summary>
        /// Returns the DescriptionAttribute text of the enum member. When no field matches, such as
        /// a combined or undefined value, it returns the enum name itself. When the member has no
        /// description, it returns an empty string.
        /// </summary>
        private string GetActionName(FormAction action) {
            var fieldInfo = action.GetType().GetField(action.ToString());
            if (fieldInfo == null) {
                return action.ToString();
            }
            var desc = fieldInfo.GetCustomAttribute<DescriptionAttribute>(false);
            if (desc != null) {
                return desc.Description;
            }
            return string.Empty;
        }
    }
}
