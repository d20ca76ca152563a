/*
 * Names nine operations, valued 0 to 8, which its comment marks as the names shown in exports.
 */
using System.Web;
using System.Web.Configuration;
using System.Xml.Serialization;
using log4net;
using Newtonsoft.Json;
using AlvaTo;
using AlvaTo.Exporter;
using AlvaTo.Utils;

namespace WebBuss
{
    public enum EnumOption //导出显示部分名
    {
        登录系统 = 0,
        退出系统 = 1,
        修改密码 = 2,
        报表打开 = 3,
        报表明细 = 4,
        账单确认 = 5,
        单据新增 = 6,
        编辑 = 7,
        详情 = 8
    }
}
