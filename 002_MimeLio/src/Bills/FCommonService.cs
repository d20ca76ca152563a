/*
 * Gives the franchise-store common data the same behaviour as the store-document common data,
 * passing the database helper on to it.
 */
using EVMETOR.Core.Data;
using AlvaTo.Bills;

namespace MimeLio.Bills
{
    /// <summary>
    /// 加盟店公共资料，与门店单据公共资料相同
    /// </summary>
    public class FCommonService : BCommonService, IFCommonService
    {
        public FCommonService(IDatabaseHelper dbHelper) : base(dbHelper)
        {
        }
    }
}
