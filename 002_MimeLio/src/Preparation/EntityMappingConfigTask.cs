/*
 * Runs at startup order 5 and sets up two kinds of mapping: the entity mapping configurations, and
 * the AutoMapper maps between entity and model classes. ConfigureEntityMapping creates an instance
 * of each EntityMappingConfiguration<> class the finder returns and discards it, so any
 * registration happens in those constructors. ConfigureModelMapping then clears AutoMapper's
 * static configuration and declares every entity and model pair in both directions.
 */
using System;
using AutoMapper;
using EVMETOR.Core;
using EVMETOR.Core.Data;
using EVMETOR.Core.Data.Mapping;
using AlvaTo.Entities;
using AlvaTo.Entities.Sys;
using AlvaTo.Entities.Supplier;
using AlvaTo.Entities.BaseData;
using AlvaTo.Entities.Article;
using AlvaTo.Entities.Order;
using AlvaTo.Entities.Report;

using AlvaTo.Models;
using AlvaTo.Models.Sys;
using AlvaTo.Models.Supplier;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Article;
using AlvaTo.Models.Order;
using AlvaTo.Models.Report;


namespace MimeLio.Preparation
{
    /// <summary>
    /// 实体映射配置任务
    /// </summary>
    public class EntityMappingConfigTask : IStartupTask
    {
        /// <summary>
        /// 执行顺序，表示任务执行时的顺序，数字越小表示越优先被执行
        /// </summary>
        public int Order
        {
            get { return 5; }
        }

        /// <summary>
        /// 获取任务描述
        /// </summary>
        public string Description
        {
            get { return "实体映射配置任务"; }
        }

        /// <summary>
        /// 执行任务
        /// </summary>
        public void Execute()
        {
            // The entity configurations are built before the AutoMapper maps; the two steps share
            // no state here.
            this.ConfigureEntityMapping();
            this.ConfigureModelMapping();
        }
        private void ConfigureEntityMapping()
        {
            AppDomainTypeFinder typeFinder = new AppDomainTypeFinder();
            var entityMappingConfigurations = typeFinder.FindClassesOfType(typeof(EntityMappingConfiguration<>), true);

            foreach (Type entityMappingConfiguration in entityMappingConfigurations)
            {
                // The instance is dropped at once; a class without a public parameterless
                // constructor makes Activator.CreateInstance throw, which ends the task.
                Activator.CreateInstance(entityMappingConfiguration);
            }
        }


        private void ConfigureModelMapping()
        {
            // AutoMapper 8 takes the maps in Mapper.Initialize; its configuration parameter is named
            // Mapper so that the CreateMap calls below read as before.
            AutoMapper.Mapper.Reset();
            // All maps must be declared inside this one callback; after Reset, a pair not listed
            // here has no map, and mapping it fails when it is called.
            AutoMapper.Mapper.Initialize(Mapper => {

            //系统参数维护
            Mapper.CreateMap<SysParameter, SysParameterModel>();
            // The static configuration is reset first, so running this twice in one AppDomain
            // replaces the maps.
            Mapper.CreateMap<SysParameterModel, SysParameter>();

            //操作员
            Mapper.CreateMap<Operator, OperatorModel>();
            // Each pair is declared twice, entity to model and model to entity, so a new pair
            // needs both lines to map in both directions.
            Mapper.CreateMap<OperatorModel, Operator>();

            //Web报表下载
            Mapper.CreateMap<ReportWeb, ReportWebModel>();
            Mapper.CreateMap<ReportWebModel, ReportWeb>();

            //系统菜单
            Mapper.CreateMap<Menu, MenuModel>();
            Mapper.CreateMap<MenuModel, Menu>();

            //员工档案
            Mapper.CreateMap<BaseCode, BaseCodeModel>();
            Mapper.CreateMap<BaseCodeModel, BaseCode>();

            //商品分类
            Mapper.CreateMap<ItemCls, ItemClsModel>();
            Mapper.CreateMap<ItemClsModel, ItemCls>();

            //商品分类
            Mapper.CreateMap<ItemDeptcls, ItemDeptclsModel>();
            Mapper.CreateMap<ItemDeptclsModel, ItemDeptcls>();

            //商品信息
            Mapper.CreateMap<ItemInfo, ItemInfoModel>();
            Mapper.CreateMap<ItemInfoModel, ItemInfo>();

            //分店资料
            Mapper.CreateMap<BranchInfo, BranchInfoModel>();
            Mapper.CreateMap<BranchInfoModel, BranchInfo>();

            //供应商资料
            Mapper.CreateMap<SupcustInfo, SupcustInfoModel>();
            Mapper.CreateMap<SupcustInfoModel, SupcustInfo>();
            //商家资讯，文章
            Mapper.CreateMap<ArticleInfo, ArticleModel>();
            // Type names do not always pair by suffix: ArticleInfo maps to ArticleModel, and
            // PriceFlowMaster maps to PriceFlowModel further down.
            Mapper.CreateMap<ArticleModel, ArticleInfo>();

            Mapper.CreateMap<ArticleUser, ArticleUserModel>();
            Mapper.CreateMap<ArticleUserModel, ArticleUser>();

            Mapper.CreateMap<ArticleRead, ArticleReadModel>();
            Mapper.CreateMap<ArticleReadModel, ArticleRead>();

            Mapper.CreateMap<ArticleComment, ArticleCommentModel>();
            Mapper.CreateMap<ArticleCommentModel, ArticleComment>();

            //厂商联合促销主档
            Mapper.CreateMap<PriceFlowMaster, PriceFlowModel>();
            Mapper.CreateMap<PriceFlowModel, PriceFlowMaster>();

            //厂商登录账号
            Mapper.CreateMap<WebUser, WebUserModel>();
            Mapper.CreateMap<WebUserModel, WebUser>();

            //厂商菜单
            Mapper.CreateMap<WebMenu, WebMenuModel>();
            Mapper.CreateMap<WebMenuModel, WebMenu>();
            //目配单主档
            Mapper.CreateMap<WmSheetMaster, WmSheetMasterModel>();
            Mapper.CreateMap<WmSheetMasterModel, WmSheetMaster>();
            //目配单品项
            Mapper.CreateMap<WmSheetDetail, WmSheetDetailModel>();
            Mapper.CreateMap<WmSheetDetailModel, WmSheetDetail>();

            //订货单主档
            Mapper.CreateMap<SheetMaster, SheetMasterModel>();
            Mapper.CreateMap<SheetMasterModel, SheetMaster>();
            //订货单品项
            Mapper.CreateMap<SheetDetail, SheetDetailModel>();
            Mapper.CreateMap<SheetDetailModel, SheetDetail>();


            //验货单主档
            Mapper.CreateMap<CheckMaster, CheckMasterModel>();
            // New maps belong inside this lambda, before Initialize closes.
            Mapper.CreateMap<CheckMasterModel, CheckMaster>();
            //验货单品项
            Mapper.CreateMap<CheckDetail, CheckDetailModel>();
            Mapper.CreateMap<CheckDetailModel, CheckDetail>();

            });
        }
    }//class
}
