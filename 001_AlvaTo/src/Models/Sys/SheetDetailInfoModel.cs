/*
 * Describes one column of a sheet as configured for a user: the sheet and menu it belongs to, the
 * column code and heading, and string and bool flags for printing and display.
 */
using System;

namespace AlvaTo.Models.Sys
{
    [Serializable]
    public class SheetDetailInfoModel : BaseViewModel
    {
        /// <summary>
        /// 单据主题
        /// </summary>
        public virtual string MainName { get; set; }

        /// <summary>
        /// 菜单名称
        /// </summary>
        public virtual string Titlelabel { get; set; }

        /// <summary>
        /// 列
        /// </summary>
        public virtual string Columncode { get; set; }

        /// <summary>
        /// 列名
        /// </summary>
        public virtual string Headname { get; set; }

        /// <summary>
        /// 父级菜单
        /// </summary>
        public virtual string ParentTitle { get; set; }

        /// <summary>
        /// 是否显示
        /// </summary>
        public virtual string Operid { get; set; }

        /// <summary>
        /// 打印标志
        /// </summary>
        public virtual string Printflag { get; set; }

        /// <summary>
        /// 默认打印
        /// </summary>
        public virtual bool IsPrint { get; set; }
        /// <summary>
        /// EnablePrint uses a backing field instead of an auto-property so that it can start as
        /// true. A new instance therefore allows printing until a caller sets it to false.
        /// </summary>
        public virtual bool EnablePrint
        {
            get { return _EnablePrint; }
            set { _EnablePrint = value; }
        }
        /// <summary>
        /// 显示标志
        /// </summary>
        public virtual string Displayflag { get; set; }

        /// <summary>
        /// 默认显示
        /// </summary>
        public virtual bool IsDisplay { get; set; }
        /// <summary>
        /// Follows the same pattern as EnablePrint, so display is allowed by default.
        /// </summary>
        public virtual bool EnableDisplay
        {
            get { return _EnableDisplay; }
            set { _EnableDisplay = value; }
        }

        /// <summary>
        /// Both fields start true, unlike the auto-property bools IsPrint and IsDisplay, which
        /// start false.
        /// </summary>
        private bool _EnablePrint = true;
        private bool _EnableDisplay = true;
    }
}
