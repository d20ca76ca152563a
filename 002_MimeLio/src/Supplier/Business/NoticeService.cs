/*
 * Supplier notice service that holds only a database helper from InitDbHelper and defines no
 * methods of its own.
 */
using System.Data.SqlClient;
using EVMETOR.Core;
using EVMETOR.Core.Data;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Supplier;
using AlvaTo.Supplier.Business;
using AlvaTo.Utils;

namespace MimeLio.Supplier.Business
{
    /// <summary>
    /// 供货通知书服务层
    /// </summary>
    public class NoticeService : ServiceBase, INoticeService
    {
        private IDatabaseHelper _helper = InitDbHelper();
    }
}
