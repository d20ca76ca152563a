/*
 * Defines the CSS and script bundles that views request by virtual path. Style bundles group the
 * EasyUI theme, shared plugin styles, pagination styles and article pages. Script bundles cover
 * jQuery with EasyUI, extensions, plugins, utilities, charts, and one plugin set per area module.
 * Only the two base script bundles depend on BundleTable.EnableOptimizations: they pick minified
 * or readable source files.
 */
using System.Web.Optimization;

namespace WebBuss
{
    /// <summary>
    /// The static RegisterBundles runs once against the application's BundleCollection, and views
    /// then refer to the bundle paths added here.
    /// </summary>
    public class BundleConfig
    {
        // 有关绑定的详细信息，请访问 http://go.microsoft.com/fwlink/?LinkId=301862
        public static void RegisterBundles(BundleCollection bundles)
        {
            #region EasyUI CSS Bundle

            // The bundle path sits inside the theme folder, so relative image URLs in easyui.css
            // resolve against that folder when served as a bundle.
            bundles.Add(
                new StyleBundle("~/Scripts/easyui/themes/bootstrap/css")
                .Include("~/Scripts/easyui/themes/bootstrap/easyui.css")
                );

            #endregion

            #region EVMETOR CSS Bundle

            // Shared styles: common.css, icons and the loading and notification plugin styles are
            // served together.
            bundles.Add(
                new StyleBundle("~/Content/evmetor-css")
                .Include(
                        "~/Content/common.css",
                        "~/Content/icon.css",
                        "~/Scripts/WebPlug/hLoading/hLoading.css",
                        "~/Scripts/WebPlug/jnotify/jquery.jnotify.css"
                    )
                );

            // Pagination styles are kept apart so that only pages using the pagination plugin load
            // them.
            bundles.Add(
                new StyleBundle("~/Content/evmetor-pagination")
                .Include(
                        "~/Scripts/WebPlug/pagination/pagination.css"
                    )
                );

            // common.css is also part of evmetor-css, so a page that uses both bundles receives it
            // twice.
            bundles.Add(
                new StyleBundle("~/Content/business-article")
                .Include(
                        "~/Content/common.css",
                        "~/Content/business-article.css"
                    )
                );

            #endregion

            #region Script Bundle

            // When optimizations are on, these use the plain Bundle class with the .min.js files,
            // so the already minified files are served without further minification.
            if (BundleTable.EnableOptimizations)
            {
                // jquery-base is jQuery alone, for pages that do not use EasyUI.
                bundles.Add(
                    new Bundle("~/js/jquery-base")
                              .Include("~/Scripts/jquery-1.8.3.min.js")
                    );

                // easyui-base already contains jQuery, so a page using it needs no separate
                // jquery-base.
                bundles.Add(
                    new Bundle("~/js/easyui-base")
                              .Include(
                                        "~/Scripts/jquery-1.8.3.min.js",
                                        "~/Scripts/easyui/jquery.easyui.min.js"
                                      )
                    );
            }
            else
            {
                // When optimizations are off, the readable jQuery source is used under the same
                // bundle path, so views do not change between modes.
                bundles.Add(
                    new Bundle("~/js/jquery-base")
                              .Include("~/Scripts/jquery-1.8.3.js")
                    );

                // This branch uses ScriptBundle for easyui-base, so its files are minified
                // whenever bundling is later turned on.
                bundles.Add(
                    new ScriptBundle("~/js/easyui-base")
                              .Include(
                                        "~/Scripts/jquery-1.8.3.js",
                                        "~/Scripts/easyui/jquery.easyui.js"
                                      )
                    );
            }

            // Validation rules, the zh_CN locale and EasyUI extensions have to load after
            // easyui-base, because they extend EasyUI.
            bundles.Add(
                new ScriptBundle("~/js/evmetor-extend")
                    .Include(
                                "~/Scripts/easyui/easyui-validate-rules.js",
                                "~/Scripts/easyui/locale/easyui-lang-zh_CN.js",
                                "~/Scripts/easyui/EasyUI.Extensions.js"
                            )
                );

            // The cookie, loading and notification plugins match the styles bundled in
            // evmetor-css.
            bundles.Add(
                new ScriptBundle("~/js/evmetor-WebPlug")
                    .Include(
                                "~/Scripts/WebPlug/jquery.cookie.js",
                                "~/Scripts/WebPlug/hLoading/jQuery.hLoading.js",
                                "~/Scripts/WebPlug/jnotify/jquery.jnotify.js"
                            )
                    );

            // This script counterpart of evmetor-pagination is used together with that style
            // bundle.
            bundles.Add(
                new ScriptBundle("~/js/evmetor-pagination")
                    .Include(
                                "~/Scripts/WebPlug/pagination/jquery.pagination.js"
                            )
                    );

            // These are the shared helper scripts, listed with the extension and validation files
            // first and the base and common utilities after.
            bundles.Add(
                new ScriptBundle("~/js/evmetor-utils")
                    .Include(
                                "~/Scripts/utils/jquery-extend.js",
                                "~/Scripts/utils/js-utils.valid.js",
                                "~/Scripts/utils/jquery-utils.base.js",
                                "~/Scripts/utils/jquery-utils.common.js"
                            )
                    );
            
            // The common plugin script stands alone so that pages can load it without any area
            // bundle.
            bundles.Add(
                new ScriptBundle("~/js/evmetor-common")
                    .Include("~/Scripts/plugins/jquery-evmetor.common.js")
                    );

            // The charting library comes first, followed by its 3D, extended-chart and no-data
            // modules, which build on it.
            bundles.Add(
                new ScriptBundle("~/js/evmetor-hchart")
                    .Include(
                        "~/Scripts/WebPlug/HChart/highcharts.js",
                        "~/Scripts/WebPlug/HChart/highcharts-3d.js",
                        "~/Scripts/WebPlug/HChart/highcharts-more.js",
                        "~/Scripts/WebPlug/HChart/no-data-to-display.js"
                        )
                    );

            #region  供应商模块

            // The Supplier area bundle mixes the area's own comdata, select, report,
            // column-setting and chart plugins with the shared sheet and print scripts under
            // ~/Scripts/plugins.
            bundles.Add(
                new ScriptBundle("~/js/evmetor-supplier")
                    .Include(
                                "~/Areas/Supplier/Script/plugins/jquery-evmetor.comdata.js",
                                "~/Areas/Supplier/Script/plugins/jquery-evmetor.select.js",
                                "~/Areas/Supplier/Script/plugins/jquery-evmetor.report.js",
                                "~/Areas/Supplier/Script/plugins/jquery-evmetor.columnSetting.js",
                                "~/Scripts/plugins/jquery-evmetor.sheet.js",
                                "~/Scripts/plugins/jquery-evmetor.print.js",
                                "~/Areas/Supplier/Script/plugins/jquery-evmetor.highcharts.js"
                                )
                    );

            #endregion

            #region  批发销售分析

            // The ReportSys bundle has a filter plugin that the other area bundles lack, and no
            // comdata script.
            bundles.Add(
                new ScriptBundle("~/js/evmetor-report")
                    .Include(
                                "~/Areas/ReportSys/Script/plugins/jquery-evmetor.select.js",
                                "~/Areas/ReportSys/Script/plugins/jquery-evmetor.report.js",
                                "~/Areas/ReportSys/Script/plugins/jquery-evmetor.columnSetting.js",
                                "~/Areas/ReportSys/Script/plugins/jquery-evmetor.filter.js",
                                "~/Scripts/plugins/jquery-evmetor.sheet.js",
                                "~/Scripts/plugins/jquery-evmetor.print.js",
                                "~/Areas/ReportSys/Script/plugins/jquery-evmetor.highcharts.js"
                                )
                    );

            // The Wholesale bundle follows the same layout as the Supplier one, with scripts taken
            // from the Wholesale area folder.
            bundles.Add(
                new ScriptBundle("~/js/evmetor-wholesale")
                    .Include(
                                "~/Areas/Wholesale/Script/plugins/jquery-evmetor.comdata.js",
                                "~/Areas/Wholesale/Script/plugins/jquery-evmetor.select.js",
                                "~/Areas/Wholesale/Script/plugins/jquery-evmetor.report.js",
                                "~/Areas/Wholesale/Script/plugins/jquery-evmetor.columnSetting.js",
                                "~/Scripts/plugins/jquery-evmetor.sheet.js",
                                "~/Scripts/plugins/jquery-evmetor.print.js",
                                "~/Areas/Wholesale/Script/plugins/jquery-evmetor.highcharts.js"
                                )
                    );

            #endregion

            #region 单据分析系统

            // The Bills bundle serves the area whose controllers are shown above, with the same
            // seven-script layout as Supplier.
            bundles.Add(
                new ScriptBundle("~/js/evmetor-bills")
                    .Include(

                        "~/Areas/Bills/Script/plugins/jquery-evmetor.comdata.js",
                        "~/Areas/Bills/Script/plugins/jquery-evmetor.select.js",
                        "~/Areas/Bills/Script/plugins/jquery-evmetor.report.js",
                        "~/Areas/Bills/Script/plugins/jquery-evmetor.columnSetting.js",
                        "~/Scripts/plugins/jquery-evmetor.sheet.js",
                        "~/Scripts/plugins/jquery-evmetor.print.js",
                        "~/Areas/Bills/Script/plugins/jquery-evmetor.highcharts.js"

                        )
                    );

            #endregion 

            #region 加盟商销售分析

            // Unlike the other area bundles, Franchisee has no highcharts plugin script, so its
            // pages get no chart plugin from this bundle.
            bundles.Add(
                new ScriptBundle("~/js/evmetor-franchisee")
                    .Include(
                                "~/Areas/Franchisee/Script/plugins/jquery-evmetor.comdata.js",
                                "~/Areas/Franchisee/Script/plugins/jquery-evmetor.select.js",
                                "~/Areas/Franchisee/Script/plugins/jquery-evmetor.report.js",
                                "~/Areas/Franchisee/Script/plugins/jquery-evmetor.columnSetting.js",
                                "~/Scripts/plugins/jquery-evmetor.sheet.js",
                                "~/Scripts/plugins/jquery-evmetor.print.js"
                                )
                    );

            #endregion
            
            #region 会员分析

            // The VipManage bundle has the full area layout, including the chart plugin.
            bundles.Add(
                new ScriptBundle("~/js/evmetor-vipMember")
                    .Include(
                                "~/Areas/VipManage/Script/plugins/jquery-evmetor.comdata.js",
                                "~/Areas/VipManage/Script/plugins/jquery-evmetor.select.js",
                                "~/Areas/VipManage/Script/plugins/jquery-evmetor.report.js",
                                "~/Areas/VipManage/Script/plugins/jquery-evmetor.columnSetting.js",
                                "~/Scripts/plugins/jquery-evmetor.sheet.js",
                                "~/Scripts/plugins/jquery-evmetor.print.js",
                                "~/Areas/VipManage/Script/plugins/jquery-evmetor.highcharts.js"

                                )
                    );

            #endregion

            #region EasyUI With CheckBox bundle

            // The editable datagrid extension is separate and has to load after easyui-base.
            bundles.Add(
                new ScriptBundle("~/js/easyui-edatagrid")
                    .Include(
                                "~/Scripts/easyui/jquery.edatagrid.js"
                            )
                    );

            #endregion

            #region 页面布局js

            // The page layout script is served under a business path rather than ~/js.
            bundles.Add(
                new ScriptBundle("~/business/newlayout")
                    .Include(
                               "~/Scripts/business/newlayout.js"
                            )
                    );

            #endregion

            #endregion

        }
    }
}
