/*
 * Reads supplier/customer master records keyed by SupcustNo, using the fluent FromClause builder
 * and the instance's database helper. Each public method first rejects a null, empty or whitespace
 * key by returning null without running a query. Otherwise it builds a single-table select on
 * SupcustInfo, filtered on SupcustNo equality, and executes it. GetModelById maps a whole row onto
 * SupcustInfoModel. The other two methods read back one column and return it as text.
 */
using System;
using System.Linq;
using AlvaTo.Supplier.BaseData;
using AlvaTo.Models.BaseData;
using AlvaTo.Entities.BaseData;
using EVMETOR.Core;
using EVMETOR.Core.Data;

namespace MimeLio.Supplier.BaseDate
{
    /// <summary>
    /// Implements ISupcustInfoService on ServiceBase. The three lookups share only the helper
    /// field, so they can be called in any order.
    /// </summary>
    public class SupcustInfoService : ServiceBase, ISupcustInfoService
    {
        /// <summary>
        /// The helper comes from ServiceBase.InitDbHelper once per service instance. It is used
        /// both to build each WHERE part and to run every query.
        /// </summary>
        private IDatabaseHelper _helper = InitDbHelper();
        
        public SupcustInfoModel GetModelById(string supcustNo)
        {
            // A blank key short-circuits to null, so callers get the same null for "no key given"
            // and "no such record".
            if (!string.IsNullOrWhiteSpace(supcustNo))
            {
                // Each Select pairs a result-column alias with the SupcustInfo property it reads,
                // and the generic second argument gives that column's type (string, decimal, int
                // or DateTime). In the Where step, a throwaway SupcustInfo that carries only
                // SupcustNo supplies the compared value.
                var queryClause = new FromClause()
                    .From<SupcustInfo>(p => p)
                    .MakeJoin()
                    .MakeSelect()
                    .Select<SupcustInfo, string>("SupcustNo", p => p.SupcustNo)
                    .Select<SupcustInfo, string>("SupcustFlag", p => p.SupcustFlag)
                    .Select<SupcustInfo, string>("SupName", p => p.SupName)
                    .Select<SupcustInfo, string>("RegionNo", p => p.RegionNo)
                    .Select<SupcustInfo, string>("SupType", p => p.SupType)
                    .Select<SupcustInfo, string>("SupMan", p => p.SupMan)
                    .Select<SupcustInfo, string>("SupAddr", p => p.SupAddr)
                    .Select<SupcustInfo, string>("Zip", p => p.Zip)
                    .Select<SupcustInfo, string>("SupEmail", p => p.SupEmail)
                    .Select<SupcustInfo, string>("SupTel", p => p.SupTel)
                    .Select<SupcustInfo, string>("SupFax", p => p.SupFax)
                    .Select<SupcustInfo, string>("SupAcctBack", p => p.SupAcctBack)
                    .Select<SupcustInfo, string>("SupAcctNo", p => p.SupAcctNo)  
                    .Select<SupcustInfo, string>("SupTaxNo", p => p.SupTaxNo)
                    .Select<SupcustInfo, string>("DisplayFlag", p => p.DisplayFlag)
                    .Select<SupcustInfo, string>("CheckOutFlag", p => p.CheckOutFlag)
                    .Select<SupcustInfo, decimal>("CheckOutDate", p => p.CheckOutDate)
                    .Select<SupcustInfo, decimal>("CheckOutDay", p => p.CheckOutDay)
                    .Select<SupcustInfo, decimal>("CreditAmt", p => p.CreditAmt)   
                    .Select<SupcustInfo, string>("Other1", p => p.Other1)
                    .Select<SupcustInfo, string>("Other2", p => p.Other2)  
                    .Select<SupcustInfo, string>("Other3", p => p.Other3)
                    .Select<SupcustInfo, string>("SubNo", p => p.SubNo)
                    .Select<SupcustInfo, string>("PayFlag", p => p.PayFlag)
                    .Select<SupcustInfo, string>("OrderFlag", p => p.OrderFlag)
                    .Select<SupcustInfo, int>("PurchaseDay", p => p.PurchaseDay)   
                    .Select<SupcustInfo, int>("PoCycle", p => p.PoCycle)
                    .Select<SupcustInfo, string>("AccLevel", p => p.AccLevel)
                    .Select<SupcustInfo, string>("RegType", p => p.RegType)
                    .Select<SupcustInfo, string>("OperId", p => p.OperId)   
                    .Select<SupcustInfo, string>("PurchaseWeek", p => p.PurchaseWeek)
                    .Select<SupcustInfo, string>("SaleWay", p => p.SaleWay)  
                    .Select<SupcustInfo, string>("Shopcard", p => p.Shopcard)
                    .Select<SupcustInfo, DateTime>("ModifyDate", p => p.ModifyDate)   
                    .Select<SupcustInfo, string>("SettleBranch", p => p.SettleBranch)   
                    .Select<SupcustInfo, string>("ComFlag", p => p.ComFlag)
                    .Select<SupcustInfo, string>("Mobile", p => p.Mobile)
                    .Select<SupcustInfo, decimal>("SupLyAmt", p => p.SupLyAmt)
                    .Select<SupcustInfo, string>("CustClsno", p => p.CustClsno)
                    .Select<SupcustInfo, decimal>("SupLyRate", p => p.SupLyRate)             
                     .Select<SupcustInfo, DateTime>("ValidDate", p => p.ValidDate)   
                    .Select<SupcustInfo, string>("Status", p => p.Status)   
                    .Select<SupcustInfo, DateTime>("FmsDate", p => p.FmsDate)  
                    .Select<SupcustInfo, DateTime>("FmeDate", p => p.FmeDate) 
                    .Select<SupcustInfo, string>("FkFlag", p => p.FkFlag) 
                    .Select<SupcustInfo, string>("RebateWay", p => p.RebateWay)

                    .MakeWhere(_helper)
                    .Where<SupcustInfo, string>(WhereOperator.Equal, new SupcustInfo { SupcustNo = supcustNo }, p => p.SupcustNo);

                // The SQL text and its parameter array come from the same builder, so they stay in
                // step. SingleOrDefault gives null when no row matches and throws
                // InvalidOperationException if the key matches more than one row.
                var result = _helper.ExecuteQueryAsList<SupcustInfoModel>(queryClause.ToString(), System.Data.CommandType.Text, queryClause.Parameters.ToArray()).SingleOrDefault();

                return result;
            }
            return null;
        }

        /// <summary>
        /// Selects only the SupName column for the key. It returns null for a blank key or when no
        /// row comes back.
        /// </summary>
        public string GetSupName(string supcustNo)
        {
            if (!string.IsNullOrWhiteSpace(supcustNo))
            {
                var queryClause = new FromClause()
                    .From<SupcustInfo>(p => p)
                    .MakeJoin()
                    .MakeSelect()
                        .Select<SupcustInfo, string>("SupName", p => p.SupName)

                    .MakeWhere(_helper)
                    .Where<SupcustInfo, string>(WhereOperator.Equal, new SupcustInfo { SupcustNo = supcustNo }, p => p.SupcustNo);

                // ExecuteQueryAsSingle yields an object: a null result is passed through as null,
                // and any other value is turned into text with ToString.
                var result = _helper.ExecuteQueryAsSingle(queryClause.ToString(), System.Data.CommandType.Text, queryClause.Parameters.ToArray());
                if(result != null)
                {
                    return result.ToString();
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Selects the SaleWay column for the key and returns it as text. Blank keys and missing
        /// rows are handled the same way as in GetSupName.
        /// </summary>
        public string GetSupNameType(string supcustNo)
        {
            if (!string.IsNullOrWhiteSpace(supcustNo))
            {
                var queryClause = new FromClause()
                    .From<SupcustInfo>(p => p)
                    .MakeJoin()
                    .MakeSelect()
                        .Select<SupcustInfo, string>("SaleWay", p => p.SaleWay)

                    .MakeWhere(_helper)
                    .Where<SupcustInfo, string>(WhereOperator.Equal, new SupcustInfo { SupcustNo = supcustNo }, p => p.SupcustNo);

                var result = _helper.ExecuteQueryAsSingle(queryClause.ToString(), System.Data.CommandType.Text, queryClause.Parameters.ToArray());
                if (result != null)
                {
                    return result.ToString();
                }
                return null;
            }
            return null;
        }

    }
}
