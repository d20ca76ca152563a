/*
 * Looks up a branch record by key through the data context and maps it to a BranchInfoModel with
 * AutoMapper. GetBranchName reuses GetModelByID, so both share the same blank-id and not-found
 * handling.
 */
using AutoMapper;
using EVMETOR.Core.Data.Flying;
using AlvaTo.Entities.BaseData;
using AlvaTo.Common.BaseData;
using AlvaTo.Models.BaseData;
using EVMETOR.Core.Data;

namespace MimeLio.Common.BaseData
{
    /// <summary>
    /// 门市信息业务逻辑
    /// </summary>
    public class BranchInfoService : ServiceBase, IBranchInfoService
    {
        private IDbContext _context;
        private IDatabaseHelper _helper;
             
        public BranchInfoService(IDbContext context, IDatabaseHelper helper)
        {
            _context = context;
            _helper = helper;
        }

       
        /// <summary>
        /// 根据ID获取实体对象
        /// </summary>
        /// <param name="id">门店号</param>
        /// <returns>门店信息模型</returns>
        public BranchInfoModel GetModelByID(string id)
        {
            // A null, empty or whitespace id skips the query and returns null, the same result as
            // a key with no row.
            if (!string.IsNullOrWhiteSpace(id))
            {
                BranchInfo branch = _context.QueryByKey<BranchInfo>(id);
                if (branch != null)
                {
                    return Mapper.Map<BranchInfoModel>(branch);
                }
            }
            return null;
        }

        /// <summary>
        /// 根据门店编码获取门店名称
        /// </summary>
        /// <param name="id">门店号</param>
        /// <returns>门店名称</returns>
        public string GetBranchName(string id)
        {
            var model = GetModelByID(id);
            if (model != null)
            {
                return model.BranchName;
            }
            // A missing branch yields an empty string rather than null, so callers can use the
            // result without a null check.
            return string.Empty;
        }
    }
}
