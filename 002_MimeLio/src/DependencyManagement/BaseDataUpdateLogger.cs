/*
 * Castle DynamicProxy interceptor that captures the current database row a Log-attributed call is
 * about to change. PreProceed maps the first argument through AutoMapper to its entity type and
 * looks up that type's registered mapping. It then runs the mapping's SelectUniqueSql with
 * parameters taken from the mapped entity and keeps the row found in _beforeEntity. PostProceed
 * continues only if that row was captured, the attribute and a current user are present, and the
 * returned WebResponseModel reports success.
 */
using System;
using Castle.DynamicProxy;
using System.Linq;
using AlvaTo.Supplier.Sys;
using AlvaTo.Models.Sys;
using AlvaTo;
using AlvaTo.Models;
using System.Reflection;
using EVMETOR.Core.Data.Mapping;
using EVMETOR.Core.Data;
using AutoMapper;
using System.Data;
using System.Data.Common;
namespace MimeLio.DependencyManagement {
    public class BaseDataUpdateLogger : StandardInterceptor {
        private MsSqlHelper _dbHelper;
        /// <summary>
        /// Instance state carried from PreProceed to PostProceed of the same invocation.
        /// </summary>
        private BaseEntity _beforeEntity = null;

        public BaseDataUpdateLogger() {
            _dbHelper = EVMETORContext.Current.Container.Get<IDatabaseHelper>() as MsSqlHelper;
        }
        protected override void PreProceed(IInvocation invocation) {
            base.PreProceed(invocation);
            _beforeEntity = null;
            var attrib = invocation.Method.GetCustomAttribute<LogAttribute>(false);
            if (attrib == null) {
                return;
            }

            OperatorModel user = EVMETORContext.Current.CurrentUser;
            if (user == null) {
                return;
            }


            //找到参数中的Model
            BaseViewModel model = invocation.Arguments.FirstOrDefault() as BaseViewModel;
            if (model == null) {
                return;
            }
            //通过映射到其资料表
            Type destType = model.GetMappedEntityType();
            if (destType == null) {
                return;
            }

            // Entity types are keyed by full name. A type with no registered mapping has no
            // unique-select statement, so nothing is captured.
            if (!EntityMappingCollection.Mappings.ContainsKey(destType.FullName)) {
                return;
            }
            var mapping = EntityMappingCollection.Mappings[destType.FullName];            
            // Maps the view model into a new instance of the entity type so its key values can
            // fill the query parameters.
            object updateEntity = Mapper.Map(model, model.GetType(), destType);
            if (updateEntity == null) {
                return;
            }
            // Parameters are taken from the entity according to the unique-select statement, so
            // the query targets the row the call is about to change.
            DbParameter[] dbParams = _dbHelper.GetParametersFromEntity(updateEntity, mapping.SelectUniqueSql);
            // SingleOrDefault throws if the statement returns more than one row. Zero rows leave
            // nothing captured.
            var selectBeforeEntity = _dbHelper.ExecuteQueryAsList(destType, mapping.SelectUniqueSql, System.Data.CommandType.Text, dbParams).SingleOrDefault();
            if ( selectBeforeEntity == null) {
                return;
            }
            // Cleared at the start of each call, so after an early return above it stays null.
            _beforeEntity = selectBeforeEntity as BaseEntity;
        }


        protected override void PerformProceed(IInvocation invocation) {
            base.PerformProceed(invocation);

        }

        protected override void PostProceed(IInvocation invocation) {
            base.PostProceed(invocation);
            // Returns early when PreProceed captured no row, which also covers calls with no
            // attribute or no user.
            if (_beforeEntity == null) {
                return;
            }
            //当成功后，记录日志
            var attrib = invocation.Method.GetCustomAttribute<LogAttribute>(false);
            if (attrib == null) {
                return;
            }

            OperatorModel user = EVMETORContext.Current.CurrentUser;
            if (user == null) {
                return;
            }


            WebResponseModel response = invocation.ReturnValue as WebResponseModel;
            // A null return value, one that is not a WebResponseModel, or an unsuccessful response
            // goes no further.
            if ( response == null || !response.Success ) {
                return;
            }

            var model = response.Data as BaseViewModel;
        }
    }
}
