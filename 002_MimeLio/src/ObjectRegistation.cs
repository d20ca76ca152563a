/*
 * Fills the current object container at start-up in four steps: a shared cache manager, three
 * interceptors, the data-access services and the business services. Each step fetches the
 * container from ObjectContainerManager, so they fill the same container only when that call
 * returns the same instance each time. Data-access and business services go through the Type-based
 * Regist, so each is one instance per web request, named by its service type's full name.
 * Interceptors are registered directly on the underlying WindsorContainer instead.
 */
using System.Collections.Generic;
using Castle.DynamicProxy;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using EVMETOR.Core;
using EVMETOR.Core.Caching;
using EVMETOR.Core.Data;
using AlvaTo;
using AlvaTo.Bills;
using AlvaTo.Bills.Business;
using AlvaTo.Common;
using AlvaTo.Common.BaseData;
using AlvaTo.Franchisee.Business;
using AlvaTo.ReportManage.Report;
using AlvaTo.ReportManage.Sys;
using AlvaTo.Supplier;
using AlvaTo.Supplier.Article;
using AlvaTo.Supplier.Business;
using AlvaTo.Supplier.BaseData;
using AlvaTo.Supplier.Merchant;
using AlvaTo.Supplier.Sys;
using AlvaTo.Wholesale;
using AlvaTo.Wholesale.Business;
using EVMETOR.SR9.Middleware.ReportManage;
using AlvaTo.Wholesale.Order;
using AlvaTo.Wholesale.Sys;
using AlvaTo.VipMember;
using AlvaTo.VipMember.Business;
using MimeLio.DependencyManagement;
using MimeLio.Supplier.Business;
namespace MimeLio
{
    public class ObjectRegistation
    {
        /// <summary>
        /// Lock object used when assigning the shared cache manager.
        /// </summary>
        private static object _locker = new object();

        public static void RegistFoundation()
        {
            var iocContainer = ObjectContainerManager.GetCurrentObjectContainer();
            //注册默认的单件对象
            ICacheManager cacheManager = Singleton<ICacheManager>.Instance;
            // If nothing has set the shared cache manager yet, a MemoryCacheManager is created and
            // read back. The container therefore receives the same instance that
            // Singleton<ICacheManager> holds.
            if (cacheManager == null)
            {
                lock (_locker)
                {
                    Singleton<ICacheManager>.Instance = new MemoryCacheManager();
                }
                cacheManager = Singleton<ICacheManager>.Instance;
            }
            // The instance overload registers the existing object under this key, so Windsor does
            // not construct a MemoryCacheManager itself; here T only serves as a constraint.
            iocContainer.RegistSingleton<ICacheManager, MemoryCacheManager>("app_static_cache_manager", cacheManager);
        }

        ///<remarks>
        /// 注册拦截器
        ///</remarks>
        public static void RegistInterceptors()
        {
            //注册拦截器
            var container = ObjectContainerManager.GetCurrentObjectContainer().Container as WindsorContainer;
            // All three are registered for IInterceptor with no explicit name, so Windsor names
            // each after its implementation type and they coexist. A plain resolve of IInterceptor
            // returns the first registered, while ResolveAll returns all three, each per web
            // request.
            container.Register(
                Component.For<IInterceptor>().ImplementedBy<BusinessOperationLogger>().LifestylePerWebRequest()
            );
            container.Register(
                Component.For<IInterceptor>().ImplementedBy<BaseDataUpdateLogger>().LifestylePerWebRequest()
            );
            container.Register(
                Component.For<IInterceptor>().ImplementedBy<CacheUpdateNotifier>().LifestylePerWebRequest()
            );
        }
        ///<remarks>
        /// 注册数据访问相关的服务
        ///</remarks>
        public static void RegistDataProvider()
        {
            var iocContainer = ObjectContainerManager.GetCurrentObjectContainer();
            #region data provider
            // The connection string is read from Config now and stored in the dictionary, then
            // passed as the "connectionString" constructor argument at each resolution; later
            // changes to Config are not seen.
            iocContainer.Regist(typeof(IDatabaseHelper), typeof(MsSqlHelper), new Dictionary<string, object> { { "connectionString", Config.Instance.DbConnectionString } });
            // Open generic registration: resolving IRepository<X> for any X yields
            // GenericAdoRepository<X>, built with the same connection string.
            iocContainer.Regist(typeof(IRepository<>), typeof(GenericAdoRepository<>), new Dictionary<string, object> { { "connectionString", Config.Instance.DbConnectionString } });

            // Flying context for SQL Server, fully qualified and given the same connection string.
            iocContainer.Regist(typeof(EVMETOR.Core.Data.Flying.IDbContext), typeof(EVMETOR.Core.Data.Flying.Drivers.SqlServer.MsSqlContext), new Dictionary<string, object> { { "connectionString", Config.Instance.DbConnectionString } });
            #endregion
        }

        ///<remarks>
        /// 1 应用系统服务
        /// 1.1 商户版
        /// 1.1.2 程序设置
        /// 1.1.3 经营参数
        /// 1.1.1 业务操作员
        /// 1.6 商户版本平台

        /// 2 报表查询
        /// 2.1 商品采购

        /// 3 客户端极速版

        /// 4 VIP会员平台
        /// 4.1 会员管理
        ///</remarks>
        public static void RegistBusinessService()
        {
            // Whichever generic overload each call binds to, it ends in the Type-based Regist with
            // no arguments, dependencies or interceptors. The component is per web request and
            // named by the interface's full name, so each interface may appear only once in this
            // method.
            var iocContainer = ObjectContainerManager.GetCurrentObjectContainer();

            #region WBServies
            iocContainer.Regist<ICommonService, MimeLio.Common.CommonService>();
            iocContainer.Regist<IWebUserService, MimeLio.Common.WebUserService>();
            iocContainer.Regist<IWebMenuService, MimeLio.Common.WebMenuService>();
            iocContainer.Regist<IBranchInfoService, MimeLio.Common.BaseData.BranchInfoService>();
            iocContainer.Regist<IOperatorService, MimeLio.Common.BaseData.OperatorService>();
            iocContainer.Regist<ISysParameterService, MimeLio.Common.SysParameterService>();
            #endregion

            #region MBServies
            iocContainer.Regist<ISCommonService, MimeLio.Supplier.SCommonService>();
            iocContainer.Regist<ISColumnSettingService, MimeLio.Supplier.Sys.SColumnSettingService>();
            iocContainer.Regist<ISOperatorService, MimeLio.Supplier.Sys.SOperatorService>();
            //1.3.2 商户版-商品订购管理
            iocContainer.Regist<IOrderService, MimeLio.Supplier.Business.OrderService>();
            // OnorderService is the service interface and OnlineorderService its implementation.
            iocContainer.Regist<OnorderService, MimeLio.Supplier.Business.OnlineorderService>();
            iocContainer.Regist<IProductService, MimeLio.Supplier.Business.ProductService>();
            iocContainer.Regist<INoticeService, MimeLio.Supplier.Business.NoticeService>();
            iocContainer.Regist<IPurcPriceService, MimeLio.Supplier.Business.PurcPriceService>();
            iocContainer.Regist<IReceivingService, MimeLio.Supplier.Business.ReceivingService>();
            iocContainer.Regist<IReturnService, MimeLio.Supplier.Business.ReturnService>();
            iocContainer.Regist<ISaleService, MimeLio.Supplier.Business.SaleService>();
            iocContainer.Regist<ISaleSumService, MimeLio.Supplier.Business.SaleSumService>();
            iocContainer.Regist<IStatementService, MimeLio.Supplier.Business.StatementService>();
            iocContainer.Regist<IStockService, MimeLio.Supplier.Business.StockService>();
            iocContainer.Regist<IWeblogService, MimeLio.Supplier.Business.WeblogService>();
            iocContainer.Regist<ISupcustInfoService, MimeLio.Supplier.BaseDate.SupcustInfoService>();
            iocContainer.Regist<IArticleService, MimeLio.Supplier.Article.ArticleService>();
            iocContainer.Regist<ICommentService, MimeLio.Supplier.Article.CommentService>();
            iocContainer.Regist<IReleaseService, MimeLio.Supplier.Business.ReleaseService>();
            iocContainer.Regist<AlvaTo.Supplier.Merchant.IIntroduceService, MimeLio.Supplier.Merchant.IntroduceService>();
            iocContainer.Regist<ICutgoodsService, MimeLio.Supplier.Merchant.CutgoodsService>();
            // CutRevertService comes from the MimeLio.Supplier.Business import.
            iocContainer.Regist<ICutRevertService, CutRevertService>();
            iocContainer.Regist<IStateSercice, MimeLio.Supplier.Business.StateService>();
            #endregion MBServies

            #region ReportManageServies
            iocContainer.Regist<IRCommonService, MimeLio.ReportManage.RCommonService>();
            iocContainer.Regist<IROperatorService, MimeLio.ReportManage.Sys.ROperatorService>();
            iocContainer.Regist<IRColumnSettingService, MimeLio.ReportManage.Sys.RColumnSettingService>();
            iocContainer.Regist<IReportWebService, MimeLio.ReportManage.Report.ReportWebService>();
            iocContainer.Regist<IMonthPerService, MimeLio.ReportManage.Report.MonthPerService>();
            iocContainer.Regist<IAchievingSalesRateService, MimeLio.ReportManage.Report.AchievingSalesRateService>();
            iocContainer.Regist<ICashQueryService, MimeLio.ReportManage.Report.CashQueryService>();
            iocContainer.Regist<IComprehensiveService, MimeLio.ReportManage.Report.ComprehensiveService>();
            iocContainer.Regist<IExceptionService, MimeLio.ReportManage.Report.ExceptionService>();
            iocContainer.Regist<IInvoicingAndDistributionService, MimeLio.ReportManage.Report.InvoicingAndDistributionService>();
            iocContainer.Regist<IBranchQueryService, MimeLio.ReportManage.Report.BranchQueryService>();

            iocContainer.Regist<ICompanySituationService, MimeLio.ReportManage.Report.CompanySituationService>();
            #endregion ReportManageServies

            #region WholesaleServies
            iocContainer.Regist<IWOrderService, MimeLio.Wholesale.Order.WOrderService>();
            iocContainer.Regist<IWCommonService, MimeLio.Wholesale.WCommonService>();
            iocContainer.Regist<ISettlementService, MimeLio.Wholesale.Business.SettlementService>();
            iocContainer.Regist<IWOperatorService, MimeLio.Wholesale.Sys.WOperatorService>();
            #endregion

            #region BillsServies
            iocContainer.Regist<IBCommonService, MimeLio.Bills.BCommonService>();
            iocContainer.Regist<IRequisitionService, MimeLio.Bills.Business.RequisitionService>();
            iocContainer.Regist<IBReceivingService, MimeLio.Bills.Business.BReceivingService>();
            iocContainer.Regist<ICheckingService, MimeLio.Bills.Business.CheckingService>();
            iocContainer.Regist<IConfirmaService, MimeLio.Bills.Business.ConfirmaService>();
            iocContainer.Regist<IModifpriceService, MimeLio.Bills.Business.ModifpriceService>();
            #endregion
            #region FranchiseeServies
            // Registered under the Franchisee region although the implementations come from the
            // Wholesale.Sys and Bills namespaces.
            iocContainer.Regist<IFOperatorService, MimeLio.Wholesale.Sys.FOperatorService>();
            iocContainer.Regist<IFStatementService, MimeLio.Franchisee.Business.FStatementService>();
            iocContainer.Regist<IFRequisitionService, MimeLio.Bills.Business.FRequisitionService>();
            iocContainer.Regist<IFCommonService, MimeLio.Bills.FCommonService>();
            #endregion

            #region VipMemberService
            iocContainer.Regist<IVCommonService, MimeLio.VipMember.VCommonService>();
            iocContainer.Regist<IMemberListService, MimeLio.VipMember.Business.MemberListService>();
            iocContainer.Regist<IMemberTypeService, MimeLio.VipMember.Business.MemberTypeService>();
            #endregion
        }
    }
}
