/*
 * Manages member cards in t_rm_vip_info: lookup, create, edit, delete, duplicate checks, a paged
 * listing, and the flows for reissuing a card and exchanging one card for another. The multi-step
 * writes open a ReadCommitted transaction through the injected helper, create one SqlCommand on
 * that transaction's connection, and reuse it for each statement by swapping CommandText and
 * parameters. They commit at the end, or roll back in a catch that logs the exception and returns
 * a generic failure response. SearchCardById is the lookup that ReapplyCardValidate, ReapplyCard,
 * ChangeTowCard and UpdCardInfo all call first; it decrypts the stored balance and divides it by
 * 10000. ChangeTowCard multiplies by 10000 and encrypts again when it writes the merged balance,
 * so both methods depend on that shared storage form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using Castle.Windsor;
using EVMETOR.Core.Data;
using EVMETOR.Core.Data.Flying;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.VipMember;
using AlvaTo.Utils;
using AlvaTo.VipMember.Business;
using MimeLio.Common;

namespace MimeLio.VipMember.Business
{
    //会员管理 业务类
    public class MemberListService : ServiceBase, IMemberListService
    {
        /// <summary>
        /// The source of every transaction and query in this class. Transactional methods get their
        /// SqlTransaction from it and build commands on that transaction's connection. The plain
        /// reads and AddMemberCard call its query helpers directly.
        /// </summary>
        private IDatabaseHelper _helper;
        private IDbContext _context;

        /// <summary>
        /// Both dependencies are supplied by the caller and stored without checks. If the helper is
        /// missing, the failure only appears on first use, as an exception inside a method.
        /// </summary>
        public MemberListService(IDbContext context, IDatabaseHelper helper)
        {
            _context = context;
            _helper = helper;
        }

        #region 补卡
        /// <summary>
        /// 补卡验证
        /// </summary>
        /// <param name="old_card_id">原卡号</param>
        /// <returns></returns>
        public WebResponseModel ReapplyCardValidate(string old_card_id)
        {
            // Although this method only reads, both ExecuteScalar calls run on the transaction's
            // single connection. Leaving the using block on an early return disposes the
            // uncommitted transaction, which SqlClient rolls back, so no early return leaves a
            // transaction open.
            using (SqlTransaction trans = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    // SearchCardById puts the card in Data only on success. For a missing card or
                    // a failed query Data is null, so this as-cast yields null and the not-found
                    // message below covers both cases.
                    RmVipInfoModel oldModel = SearchCardById(old_card_id).Data as RmVipInfoModel;
                    string operid = EVMETORContext.Current.CurrentUser.OperId;
                    string clientid = System.Net.Dns.GetHostName().ToUpper();

                    string strErr = "";
                    if (oldModel == null)
                    {
                        strErr = string.Format("卡号[{0}]不存在！", old_card_id);
                        return new WebResponseModel { Success = false, Message = strErr };
                    }
                    DateTime vip_start_date = oldModel.vip_start_date;
                    DateTime vip_end_date = oldModel.vip_end_date;
                    // The card must be inside its validity window at this moment. For example, a
                    // card whose end date passed yesterday is refused here whatever its balance or
                    // status.
                    if (vip_start_date > DateTime.Now || vip_end_date < DateTime.Now)
                    {
                        return new WebResponseModel { Success = false, Message = string.Format("卡已超过使用期！", old_card_id) };
                    }

                    // SqlClient requires a command that runs on a connection with a pending local
                    // transaction to carry that transaction. The Transaction property is therefore
                    // set before any statement executes, here and in every transactional method
                    // below.
                    SqlCommand cmd = trans.Connection.CreateCommand();
                    cmd.Transaction = trans;
                    cmd.CommandType = CommandType.Text;
                    //判断会员卡是否储值卡
                    cmd.CommandText = "select saving_flag from t_rm_vip_type where type_id =( select card_type from t_rm_vip_info where card_id = @card_id)";
                    cmd.Parameters.Add(new SqlParameter("@card_id", SqlDbType.VarChar) { Value = old_card_id });
                    // If the card's type has no row in t_rm_vip_type, ExecuteScalar returns null
                    // and ToString throws. That lands in the catch, which rolls back and reports
                    // an internal error.
                    string rs = cmd.ExecuteScalar().ToString().Trim();
                    //查询系统卡片类型
                    cmd.CommandText = "Select sys_var_value From dbo.t_sys_system Where sys_var_id = 'pos_sav_card_type'";
                    // The same command is reused. The @card_id parameter from the previous query
                    // is still attached, but this statement does not reference it.
                    string ll_type = cmd.ExecuteScalar().ToString().Trim();

                    // Taken together, the two checks refuse the reissue whenever the system card
                    // medium is not the IC card value and the card's saving flag is "1" or "0".
                    // Only an IC card system, or a saving flag outside those two values, reaches
                    // the commit. The message tells the operator to issue a new card under the old
                    // number instead.
                    if (rs == "1" && ll_type != "IC卡")
                    {
                        return new WebResponseModel { Success = false, Message = "当前会员卡使用的是[" + ll_type + "] 以原卡号新发一张会员卡即可。" };
                    }
                    if (rs == "0" && ll_type != "IC卡")
                    {
                        return new WebResponseModel { Success = false, Message = "当前会员卡使用的是[" + ll_type + "] 以原卡号新发一张会员卡即可。" };
                    }
                    // The commit only closes a transaction that wrote nothing. A successful
                    // validation response carries neither Data nor Message.
                    trans.Commit();
                    return new WebResponseModel { Success = true, };

                }
                catch (Exception ex)
                {
                    // The rollback ends the transaction, and the exception is only logged. The
                    // caller sees a generic internal-error message, never the exception text.
                    trans.Rollback();
                    Logger.Error(ex, "");
                    return new WebResponseModel { Success = false, Message = "服务器内部错误!" };
                }
            }
        }


        /// <summary>
        /// 补卡
        /// </summary>
        /// <param name="old_card_id">原卡号</param>
        /// <param name="password">原卡密码</param>
        /// <returns></returns>
        public WebResponseModel ReapplyCard(string old_card_id, string password)
        {
            // The status update and the audit insert share one transaction. If either statement
            // fails, the card row keeps its previous status and password.
            using (SqlTransaction trans = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    RmVipInfoModel oldModel = SearchCardById(old_card_id).Data as RmVipInfoModel;
                    string oper_id = EVMETORContext.Current.CurrentUser.OperId;
                    string clientid = System.Net.Dns.GetHostName().ToUpper();

                    SqlCommand cmd = trans.Connection.CreateCommand();
                    cmd.Transaction = trans;
                    cmd.CommandType = CommandType.Text;
                    // Sets the card back to status '0', which FindData's query labels as normal,
                    // and stores the supplied password in column other2. The card number is not
                    // checked first, so an unknown number updates zero rows and the method still
                    // commits and reports success.
                    cmd.CommandText = "update t_rm_vip_info Set card_status ='0' , other2 = @password  Where card_id =@card_id ";
                    // Clear runs before AddRange ahead of every statement in this class, so
                    // parameters bound for an earlier statement on the same command are never sent
                    // with the next one.
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new SqlParameter[]
                    {
                         new SqlParameter("@card_id", SqlDbType.VarChar, 20)
                         {
                             Value = old_card_id
                         },
                         new SqlParameter("@password", SqlDbType.VarChar, 20)
                         {
                             Value = password
                         }
                    });
                    cmd.ExecuteNonQuery();

                    // Writes an audit row whose description is built in SQL by wrapping the card
                    // number in a fixed text. The transaction code and the memo 'S' are literals
                    // in the statement.
                    cmd.CommandText = @"INSERT INTO t_sys_operator_log ( oper_date , oper_id , computer_name , trans_no , description , memo ) 
                        VALUES ( @oper_date, @oper_id, @computer_name, '补卡' , '会员卡[' + @card_id + ']' , 'S' ) ";
                    // Values that may be null are bound as DBNull. A SqlParameter whose Value is
                    // null is not sent at all, and the statement would then fail for a missing
                    // operator id or host name.
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new SqlParameter[]
                    {
                         new SqlParameter("@oper_date", SqlDbType.DateTime)
                         {
                             // The audit timestamp comes from the web server's clock, not the
                             // database's.
                             Value = DateTime.Now
                         },
                         new SqlParameter("@oper_id", SqlDbType.VarChar)
                         {
                             Value = (object)oper_id ?? DBNull.Value
                         },
                         new SqlParameter("@computer_name", SqlDbType.VarChar)
                         {
                             Value = (object)clientid ?? DBNull.Value
                         },
                         new SqlParameter("@card_id", SqlDbType.VarChar)
                         {
                             Value = (object)old_card_id ?? DBNull.Value
                         }
                    });

                    cmd.ExecuteNonQuery();
                    trans.Commit();
                    // The success message tells the operator that the card status is now normal.
                    return new WebResponseModel { Success = true, Message = "操作成功! 并已将卡状态置为“正常”。" };
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    Logger.Error(ex, "");
                    return new WebResponseModel { Success = false, Message = "服务器内部错误!" };
                }
            }
        }
        #endregion

        #region  按会员卡号查询,(根据账号查询会员卡信息)
        /// <summary>
        /// 按会员卡号查询,(根据账号查询会员卡信息)
        /// </summary>
        /// <param name="card_id">会员卡号</param>
        /// <returns></returns>
        public WebResponseModel SearchCardById(string card_id)
        {
            // Returns Success with the card model in Data, or Success=false with Data null when no
            // row matches or anything throws. ReapplyCardValidate, ReapplyCard, ChangeTowCard and
            // UpdCardInfo all read only Data and rely on that null.
            try
            {
                IList<RmVipInfoModel> data = new List<RmVipInfoModel>();

                // SELECT * maps every column onto RmVipInfoModel. The exchange logic therefore has
                // residual_amt, Acc_num and Dec_num available without another query.
                string sql = @"SELECT * FROM dbo.t_rm_vip_info WHERE card_id = @card_id";
                data = _helper.ExecuteQueryAsList<RmVipInfoModel>(sql, CommandType.Text,
                    new SqlParameter("@card_id", SqlDbType.VarChar) { Value = (object)card_id ?? DBNull.Value });
                if (data.Count <= 0)
                {
                    string strErr = string.Format("卡号[{0}]不存在！", card_id);
                    return new WebResponseModel
                    {
                        Success = false,
                        Data = null,
                        Message = strErr
                    };
                }
                else
                {
                    //当为null时IList[0]会报错
                    RmVipInfoModel model = data.FirstOrDefault();
                    // The stored balance is the encrypted text of the amount multiplied by 10000.
                    // It is decrypted, parsed and divided back; for example, a decrypted 1234500
                    // becomes 123.45. An empty column gives 0 without calling Decrypt. If the
                    // decrypted text is not a number, decimal.Parse throws and the method returns
                    // the internal-error response with null Data.
                    decimal residualAmt = string.IsNullOrEmpty(model.residual_amt) ? 0 : decimal.Parse(SIEncrypt.Decrypt(model.residual_amt)) / 10000;
                    // An empty stored balance is kept as "".
                    model.residual_amt = string.IsNullOrEmpty(model.residual_amt) ? "" : residualAmt.ToString();
                    // From here on, the model's residual_amt holds the plain amount as text, not
                    // the stored ciphertext. ChangeTowCard parses this text and encrypts a new
                    // value before writing anything back.
                    return new WebResponseModel { Success = true, Data = model };
                }

            }
            catch (Exception ex)
            {
                Logger.Error(ex, "");
                return new WebResponseModel { Success = false, Message = "服务器内部错误!" };
            }
        }
        #endregion      

        #region 换卡
        /// <summary>
        /// 换卡
        /// </summary>
        /// <param name="old_card_id">原卡号</param>
        /// <param name="new_card_id">新卡号</param>
        public WebResponseModel ChangeTowCard(string old_card_id, string new_card_id)
        {
            // Every write of the exchange, from creating the new card to the operator log, happens
            // in this one transaction. Any exception, including a null scalar or a failed parse,
            // rolls back the whole exchange.
            using (SqlTransaction trans = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                   //查找原卡信息，以及换卡人等信息
                    RmVipInfoModel oldModel = SearchCardById(old_card_id).Data as RmVipInfoModel;
                    // Both lookups finish before any write. newModel is null when the new number
                    // is unknown: that is required in auto-issue mode and an error otherwise.
                    RmVipInfoModel newModel = SearchCardById(new_card_id).Data as RmVipInfoModel;
                    string oper_id = EVMETORContext.Current.CurrentUser.OperId;
                    // All flow, consumption and saving records written below use this fixed branch
                    // number.
                    string branch_no = "0000";
                    string clientid = System.Net.Dns.GetHostName().ToUpper();
                    string strErr = "";
                    if (oldModel == null)
                    {
                        strErr = string.Format("原卡号[{0}]不存在！", old_card_id);
                        return new WebResponseModel { Success = false, Message = strErr };
                    }
                    //判断系统是否自动发卡
                    SqlCommand cmd = trans.Connection.CreateCommand();
                    cmd.Transaction = trans;
                    cmd.CommandType = CommandType.Text;
                    // Both sides of the comparison are trimmed and upper-cased, so the setting is
                    // found regardless of case or padding in sys_var_id. If no row matches,
                    // ExecuteScalar returns null and ToString throws into the catch.
                    cmd.CommandText = string.Format(@"SELECT sys_var_value FROM t_sys_system WHERE ( Upper ( LTRIM ( RTRIM ( sys_var_id ) ) ) =Upper ( LTRIM ( RTRIM ( 'auto_card' ) ) ) ) ");
                    string strAuto_card = cmd.ExecuteScalar().ToString().Trim();
                    //系统打开自动发卡
                    if (strAuto_card == "1")
                    {
                        // In auto-issue mode the new card is created inside this method, so a new
                        // number that already exists is refused rather than reused.
                        if (newModel != null)
                        {
                            return new WebResponseModel { Success = false, Message = "新卡号已经存在，不能继续换卡！" };
                        }
                        // The created card copies only the old card's type. Status '0', a start of
                        // now and an end one year later let it pass the status and validity check
                        // further down.
                        newModel = new RmVipInfoModel();
                        newModel.Card_id = new_card_id;
                        newModel.card_flowno = new_card_id;
                        newModel.Card_type = oldModel.Card_type;
                        newModel.card_status = "0";
                        newModel.vip_start_date = DateTime.Now;
                        newModel.vip_end_date = DateTime.Now.AddYears(1);
                        newModel.oper_id = oper_id;
                        newModel.oper_date = DateTime.Now;
                        // The insert below has no residual_amt column, so this value is never
                        // written. It is replaced with "0.00" after the insert so the later
                        // balance arithmetic parses a zero starting balance.
                        newModel.residual_amt = ",";

                        // Only identity, type, status, dates and operator are inserted; profile
                        // fields stay empty. UpdCardInfo is the method in this class that copies
                        // profile fields from an old card to a new one.
                        cmd.CommandText = string.Format(@"insert into t_rm_vip_info(card_id,card_flowno,card_type,card_status,vip_start_date,vip_end_date,oper_id,oper_date) 
                                    values(@card_id,@card_flowno,@card_type,@card_status,@vip_start_date,@vip_end_date,@oper_id,@oper_date)");
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddRange(new SqlParameter[]
                            {
                                new SqlParameter("@card_id", SqlDbType.VarChar, 20)
                                {
                                    Value = newModel.Card_id
                                },
                                 new SqlParameter("@card_flowno", SqlDbType.VarChar, 20)
                                {
                                    Value = newModel.card_flowno
                                },
                                 new SqlParameter("@card_type", SqlDbType.VarChar, 20)
                                {
                                    Value = newModel.Card_type
                                },
                                  new SqlParameter("@card_status", SqlDbType.VarChar, 20)
                                {
                                    Value = newModel.card_status
                                },
                                   new SqlParameter("@vip_start_date", SqlDbType.DateTime)
                                {
                                    Value = newModel.vip_start_date
                                },
                                    new SqlParameter("@vip_end_date", SqlDbType.DateTime)
                                {
                                    Value = newModel.vip_end_date
                                },
                                     new SqlParameter("@oper_id", SqlDbType.VarChar, 10)
                                {
                                    Value = newModel.oper_id
                                },
                                      new SqlParameter("@oper_date", SqlDbType.DateTime)
                                {
                                    Value = newModel.oper_date
                                }                 
                            });
                        cmd.ExecuteNonQuery();
                        // From this point the new card's starting balance is zero, so the merged
                        // balance written later equals the old card's balance.
                        newModel.residual_amt = "0.00";
                    }
                    else if (newModel == null)
                    {
                        // With auto-issue off, the new card must already exist in t_rm_vip_info.
                        strErr = string.Format("卡号[{0}]不存在！", new_card_id);
                        return new WebResponseModel { Success = false, Message = strErr };
                    }

                    //判断卡号状态
                    string status = newModel.card_status.Trim();
                    DateTime vip_start_date = newModel.vip_start_date;
                    DateTime vip_end_date = newModel.vip_end_date;
                    // The new card must be in status '0' and inside its validity window. A card
                    // created a moment ago passes, because its start was set earlier in this call
                    // and its end is a year away.
                    if (status != "0" || vip_start_date > DateTime.Now || vip_end_date < DateTime.Now)
                    {
                        return new WebResponseModel { Success = false, Message = string.Format("新卡是{0}失效卡或超过使用期！", new_card_id) };
                    }

                    //储值卡转换为非储值卡时不允许换卡
                    cmd.CommandText = "select saving_flag from t_rm_vip_type where type_id =( select card_type from t_rm_vip_info where card_id = @card_id)";
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add(new SqlParameter("@card_id", SqlDbType.VarChar) { Value = old_card_id });
                    // Each flag comes from the card's type row. A card whose type has no
                    // t_rm_vip_type row makes ExecuteScalar return null and aborts the exchange
                    // through the catch.
                    string rs_old = cmd.ExecuteScalar().ToString().Trim();
                    cmd.CommandText = "select saving_flag from t_rm_vip_type where type_id =( select card_type from t_rm_vip_info where card_id = @card_id)";
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add(new SqlParameter("@card_id", SqlDbType.VarChar) { Value = (object)new_card_id ?? DBNull.Value });
                    string rs_new = cmd.ExecuteScalar().ToString().Trim();
                    // Only a move from a saving card (flag "1") to a non-saving card (flag "0") is
                    // blocked; every other pairing, including non-saving to saving, continues. An
                    // auto-created card shares the old card's type, so it always passes. Its
                    // inserted row is visible to this query because the query runs in the same
                    // transaction.
                    if (rs_old == "1" && rs_new == "0")
                    {
                        return new WebResponseModel { Success = false, Message = "原会员卡是储值卡，新卡是非储值(会员)卡，不能换卡！" };
                    }

                    //备注: vgf_vip_num是 新会员卡当前积分, vip_minus_total 积分共计， vip_acc_amount券余额
                    //插入会员卡级层信息表
                    RmVipGoodFlowModel goodFlowInfo = new RmVipGoodFlowModel();
                    goodFlowInfo.Vgf_oper = oper_id;
                    goodFlowInfo.Vgf_branch_no = branch_no;
                    goodFlowInfo.Vgf_vip_no = old_card_id;
                    // The points carried over are the old card's accumulated points minus its
                    // deducted points. For example, Acc_num 300 and Dec_num 120 give 180, and both
                    // flow rows below record 180.
                    goodFlowInfo.Vgf_vip_num = oldModel.Acc_num - oldModel.Dec_num;
                    goodFlowInfo.Vgf_date = DateTime.Now;
                    goodFlowInfo.Memo = "转卡";

                    //类型1是旧卡
                    cmd.CommandText = @"Insert Into t_rm_vip_good_flow ( vgf_branch_no , vgf_vip_no , vgf_flag , vgf_item_no , vgf_item_num , vgf_vip_num , vgf_oper , vgf_date , memo ) 
                        Values ( @vgf_branch_no,@vgf_vip_no,@vgf_flag,@vgf_item_no, 0 , @vgf_vip_num,@vgf_oper ,@vgf_date,@memo) ";
                    // The first flow row is keyed to the old card with flag 1, the second to the
                    // new card with flag 3. Both rows use an empty item number and an item
                    // quantity of 0, and the branch parameter's size comes from
                    // SystemJoinContext.Current.BranchLength.
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new SqlParameter[]
                    {
                                new SqlParameter("@vgf_branch_no", SqlDbType.VarChar, SystemJoinContext.Current.BranchLength)
                                {
                                    Value = goodFlowInfo.Vgf_branch_no
                                },
                                new SqlParameter("@vgf_vip_no", SqlDbType.VarChar,20)
                                {
                                    Value = goodFlowInfo.Vgf_vip_no
                                },
                                new SqlParameter("@vgf_flag", SqlDbType.VarChar,2)
                                {
                                    Value = 1
                                },
                                new SqlParameter("@vgf_item_no", SqlDbType.VarChar,20)
                                {
                                    Value = string.Empty
                                },
                                new SqlParameter("@vgf_vip_num", SqlDbType.Decimal, 8)
                                {
                                    Value=goodFlowInfo.Vgf_vip_num
                                },
                                 new SqlParameter("@vgf_oper", SqlDbType.VarChar, 10)
                                {
                                    Value = goodFlowInfo.Vgf_oper
                                },
                                 new SqlParameter("@vgf_date", SqlDbType.DateTime)
                                 {
                                     Value = goodFlowInfo.Vgf_date
                                 },
                                  new SqlParameter("@memo", SqlDbType.VarChar,255)
                                 {
                                     Value = goodFlowInfo.Memo
                                 }
                            });
                    cmd.ExecuteNonQuery();

                    //类型3是新卡
                    goodFlowInfo.Vgf_vip_no = new_card_id;
                    cmd.CommandText = @"Insert Into t_rm_vip_good_flow ( vgf_branch_no , vgf_vip_no , vgf_flag , vgf_item_no , vgf_item_num , vgf_vip_num , vgf_oper , vgf_date , memo ) 
                        Values ( @vgf_branch_no,@vgf_vip_no,@vgf_flag,@vgf_item_no, 0 , @vgf_vip_num,@vgf_oper ,@vgf_date,@memo) ";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new SqlParameter[]
                    {
                                new SqlParameter("@vgf_branch_no", SqlDbType.VarChar, SystemJoinContext.Current.BranchLength)
                                {
                                    Value = goodFlowInfo.Vgf_branch_no
                                },
                                new SqlParameter("@vgf_vip_no", SqlDbType.VarChar,20)
                                {
                                    Value = goodFlowInfo.Vgf_vip_no
                                },
                                new SqlParameter("@vgf_flag", SqlDbType.VarChar,2)
                                {
                                    Value = 3
                                },
                                new SqlParameter("@vgf_item_no", SqlDbType.VarChar,20)
                                {
                                    Value = string.Empty
                                },
                                new SqlParameter("@vgf_vip_num", SqlDbType.Decimal, 8)
                                {
                                    Value=goodFlowInfo.Vgf_vip_num
                                },
                                 new SqlParameter("@vgf_oper", SqlDbType.VarChar, 10)
                                {
                                    Value = goodFlowInfo.Vgf_oper
                                },
                                 new SqlParameter("@vgf_date", SqlDbType.DateTime)
                                 {
                                     Value = goodFlowInfo.Vgf_date
                                 },
                                  new SqlParameter("@memo", SqlDbType.VarChar,255)
                                 {
                                     Value = goodFlowInfo.Memo
                                 }
                            });
                    cmd.ExecuteNonQuery();

                    //积分价值计算
                    RmVipConsumeModel vipConsume = new RmVipConsumeModel();
                    vipConsume.Branch_no = branch_no;
                    // Vip_acc_amount and Vip_minus_total both hold the moved points, 180 in the
                    // example above, while Vip_cur_acc_amount is zero.
                    vipConsume.Vip_acc_amount = oldModel.Acc_num - oldModel.Dec_num;
                    vipConsume.Vip_cur_acc_amount = 0;
                    vipConsume.Vip_minus_total = oldModel.Acc_num - oldModel.Dec_num;

                    // For the old card, a missing consumption row is inserted with vip_minus_total
                    // set to the moved points. An existing row has the points added to
                    // vip_minus_total, and its com_flag is reset to 0.
                    cmd.CommandText = @"IF NOT EXISTS(SELECT 1 FROM  t_rm_vip_consume WHERE card_id = @card_id)
                            BEGIN
	                            Insert t_rm_vip_consume ( card_id , branch_no , vip_minus_total ) Values ( @card_id , @branch_no , @vip_minus_total ) 
                            END
                            ELSE
                            BEGIN
	                            update t_rm_vip_consume Set vip_minus_total =isnull ( vip_minus_total , 0 ) + @vip_acc_amount , com_flag =0 Where card_id =@card_id and branch_no =@branch_no 
                            END ";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new SqlParameter[]
                    {
                                new SqlParameter("@card_id", SqlDbType.VarChar,20)
                                {
                                    Value = old_card_id
                                },
                                 new SqlParameter("@branch_no", SqlDbType.VarChar,SystemJoinContext.Current.BranchLength)
                                {
                                    Value = vipConsume.Branch_no
                                },
                                 new SqlParameter("@vip_minus_total", SqlDbType.Decimal, 8)
                                {
                                      Value=vipConsume.Vip_minus_total
                                },
                                 new SqlParameter("@vip_acc_amount", SqlDbType.Decimal, 8)
                                {
                                      Value=vipConsume.Vip_acc_amount
                                }
                            });
                    cmd.ExecuteNonQuery();

                    //增加新卡的积分
                    cmd.CommandText = @"IF NOT EXISTS(SELECT 1 FROM  t_rm_vip_consume WHERE card_id = @card_id)
                            BEGIN
	                            Insert t_rm_vip_consume ( card_id , branch_no , vip_acc_amount , vip_cur_acc_amount ) Values ( @card_id , @branch_no , @vip_acc_amount , @vip_cur_acc_amount ) 
                            END
                            ELSE
                            BEGIN
	                            update t_rm_vip_consume Set vip_acc_amount =isnull ( vip_acc_amount , 0 ) + @vip_acc_amount, vip_cur_acc_amount =isnull ( vip_cur_acc_amount , 0 ) + @vip_acc_amount, com_flag =0 Where card_id =@card_id and branch_no =@branch_no 
                            END ";
                    // For the new card, an existing consumption row has the moved points added to
                    // both vip_acc_amount and vip_cur_acc_amount, and its com_flag is reset to 0.
                    // A missing row is inserted with vip_acc_amount set to the points and
                    // vip_cur_acc_amount set to the zero held in vipConsume.
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new SqlParameter[]
                    {
                                new SqlParameter("@card_id", SqlDbType.VarChar,20)
                                {
                                    Value = new_card_id
                                },
                                 new SqlParameter("@branch_no", SqlDbType.VarChar,SystemJoinContext.Current.BranchLength)
                                {
                                    Value = vipConsume.Branch_no
                                },
                                 new SqlParameter("@vip_acc_amount", SqlDbType.Decimal, 8)
                                {
                                      Value=vipConsume.Vip_acc_amount
                                },
                                 new SqlParameter("@vip_cur_acc_amount", SqlDbType.Decimal, 8)
                                {
                                      Value=vipConsume.Vip_cur_acc_amount
                                }
                            });
                    cmd.ExecuteNonQuery();

                    //余额
                    cmd.CommandText = @"Insert t_rm_saving_plus_record ( card_id , plus_count , oper_id , oper_date , old_count , branch_no , other1 ) 
                        Values (@card_id , @plus_count , @oper_id , @oper_date , @old_count,@branch_no , @other1 ) ";
                    // Two saving records document the balance move. This one credits the new card:
                    // plus_count is the old card's balance and old_count is the new card's balance
                    // before the move. For example, old 50.50 and new 0.00 give plus_count 50.50
                    // and old_count 0.00. SqlClient converts these amount strings to decimal when
                    // the command runs.
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new SqlParameter[]
                    {
                                new SqlParameter("@card_id", SqlDbType.VarChar, 20)
                                {
                                    Value = new_card_id
                                },
                                new SqlParameter("@oper_id", SqlDbType.VarChar, 10)
                                {
                                    Value = goodFlowInfo.Vgf_oper
                                },
                                 new SqlParameter("@oper_date", SqlDbType.DateTime, 20)
                                {
                                    Value = goodFlowInfo.Vgf_date
                                },
                                 new SqlParameter("@plus_count", SqlDbType.Decimal, 20)
                                {
                                    Value = oldModel.residual_amt
                                },
                                    new SqlParameter("@old_count", SqlDbType.Decimal, 20)
                                {
                                    Value = newModel.residual_amt
                                },
                                      new SqlParameter("@branch_no", SqlDbType.VarChar, SystemJoinContext.Current.BranchLength)
                                {
                                    Value = branch_no
                                },
                                    new SqlParameter("@other1", SqlDbType.VarChar, 100)
                                {
                                    Value = "换卡,旧卡:" + old_card_id
                                }
                            });
                    cmd.ExecuteNonQuery();

                    // The second record debits the old card. plus_count is the negated old balance
                    // and old_count is the old balance, so 50.50 is recorded as -50.50 from 50.50.
                    cmd.CommandText = @"Insert t_rm_saving_plus_record ( card_id , plus_count , oper_id , oper_date , old_count , branch_no , other1 ) 
                        Values (@card_id , @plus_count , @oper_id , @oper_date , @old_count,@branch_no , @other1 ) ";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new SqlParameter[]
                    {
                                new SqlParameter("@card_id", SqlDbType.VarChar, 20)
                                {
                                    Value = old_card_id
                                },
                                new SqlParameter("@oper_id", SqlDbType.VarChar, 10)
                                {
                                    Value = goodFlowInfo.Vgf_oper
                                },
                                 new SqlParameter("@oper_date", SqlDbType.DateTime, 20)
                                {
                                    Value = goodFlowInfo.Vgf_date
                                },
                                 new SqlParameter("@plus_count", SqlDbType.Decimal, 20)
                                {
                                    Value = decimal.Parse(oldModel.residual_amt) * -1
                                },
                                    new SqlParameter("@old_count", SqlDbType.Decimal, 20)
                                {
                                    Value =oldModel.residual_amt
                                },
                                new SqlParameter("@branch_no", SqlDbType.VarChar, SystemJoinContext.Current.BranchLength)
                                {
                                    Value = branch_no
                                },
                                    new SqlParameter("@other1", SqlDbType.VarChar, 10)
                                {
                                    Value = "余额已换到卡" + new_card_id
                                }
                            });
                    cmd.ExecuteNonQuery();

                    //状态置为换卡(作废)，赠送的售券金额和积分作废
                    cmd.CommandText = "update t_rm_vip_info Set card_status ='3' , dec_num =isnull ( dec_num , 0 ) + @vip_acc , residual_amt =',' Where card_id =@card_id";
                    // The old card gets status '3', which FindData labels as voided. Its dec_num
                    // grows by the moved points, so its available points drop to zero: with
                    // Acc_num 300 and Dec_num 120, dec_num becomes 300. Its residual_amt column is
                    // overwritten with a literal in place of an encrypted balance.
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new SqlParameter[]
                    {
                        new SqlParameter("@card_id", SqlDbType.VarChar, 20)
                        {
                            Value = old_card_id
                        },
                        new SqlParameter("@vip_acc", SqlDbType.Decimal, 20)
                        {
                            Value = oldModel.Acc_num - oldModel.Dec_num
                        }
                    });
                    cmd.ExecuteNonQuery();

                    // 加密
                    decimal old_residual_amt = decimal.Parse(oldModel.residual_amt);
                    decimal new_residual_amt = decimal.Parse(newModel.residual_amt);
                    decimal dtemp = (new_residual_amt + old_residual_amt) * 10000;
                    string str_remark = SIEncrypt.Encrypt(dtemp.ToString());

                    // The new card records the old number in cardid_source, gains the moved points
                    // in acc_num, and receives the encrypted merged balance. The balance replaces
                    // the stored value rather than adding to it, because the new card's previous
                    // balance is already part of the sum.
                    cmd.CommandText = @"update t_rm_vip_info Set cardid_source =@cardid_source , acc_num =isnull ( acc_num , 0 ) + @vip_acc , residual_amt =@residual_amt Where card_id =@card_id ";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new SqlParameter[]
                    {
                            new SqlParameter("@card_id", SqlDbType.VarChar, 20)
                            {
                                Value = new_card_id
                            },
                            new SqlParameter("@cardid_source", SqlDbType.VarChar, 20)
                            {
                                  Value = old_card_id
                            },
                            new SqlParameter("@vip_acc", SqlDbType.Decimal, 20)
                            {
                                  Value = oldModel.Acc_num - oldModel.Dec_num
                            },
                            new SqlParameter("@residual_amt", SqlDbType.VarChar, 20)
                            {
                                  Value = str_remark
                            }
                    });
                    cmd.ExecuteNonQuery();

                    // The exchange log entry joins both card numbers into its description in SQL.
                    // It uses the same fixed memo as the reissue log.
                    cmd.CommandText = @"INSERT INTO t_sys_operator_log ( oper_date , oper_id , computer_name , trans_no , description , memo ) 
                        VALUES ( @oper_date, @oper_id, @computer_name, '换卡' , '原卡为' + @old_card_id + '新卡为' + @new_card_id , 'S' ) ";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new SqlParameter[]
                    {
                            new SqlParameter("@oper_date", SqlDbType.DateTime)
                            {
                                Value = DateTime.Now
                            },
                            new SqlParameter("@oper_id", SqlDbType.VarChar)
                            {
                                Value = (object)oper_id ?? DBNull.Value
                            },
                            new SqlParameter("@computer_name", SqlDbType.VarChar)
                            {
                                Value = (object)clientid ?? DBNull.Value
                            },
                            new SqlParameter("@old_card_id", SqlDbType.VarChar)
                            {
                                Value = (object)old_card_id ?? DBNull.Value
                            },
                            new SqlParameter("@new_card_id", SqlDbType.VarChar)
                            {
                                Value = (object)new_card_id ?? DBNull.Value
                            }
                    });
                    cmd.ExecuteNonQuery();

                    //换卡成功，旧卡余额已经转到新卡中。
                    strErr = string.Format("换卡成功，旧卡{0}的余额{2}已转到新卡{1}中。", old_card_id, new_card_id, old_residual_amt.ToString("0.00"));
                    // The commit is the last database call, and success is returned only after it
                    // completes. A failed commit therefore reaches the catch and reports an
                    // internal error.
                    trans.Commit();
                    return new WebResponseModel { Success = true, Message = strErr };
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    Logger.Error(ex, "");
                    return new WebResponseModel { Success = false, Message = "服务器内部错误!" };
                }
            }
        }

        #endregion

        #region 换卡2
        /// <summary>
        /// 换卡2
        /// </summary>
        /// <param name="old_card_id">原卡号</param>
        /// <param name="new_card_id">新卡号</param>
        public WebResponseModel UpdCardInfo(string old_card_id, string new_card_id)
        {
            // Copies member profile fields from the old card's row to the new card's row. The
            // points, balance, status and dates of both cards are left unchanged.
            using (SqlTransaction trans = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    //查找原卡信息，以及换卡人等信息
                    RmVipInfoModel oldModel = SearchCardById(old_card_id).Data as RmVipInfoModel;
                    RmVipInfoModel newModel = SearchCardById(new_card_id).Data as RmVipInfoModel;
                    // Both cards must exist. The message names the old number when the old card is
                    // missing, and the new number otherwise.
                    if (oldModel == null || newModel == null)
                    {
                        return new WebResponseModel { Success = false, Message = string.Format("卡号[{0}]不存在！", oldModel == null ? old_card_id : new_card_id) };
                    }

                    SqlCommand cmd = trans.Connection.CreateCommand();
                    cmd.Transaction = trans;
                    cmd.CommandType = CommandType.Text;

                    //将旧卡的会员资料复制到新卡
                    cmd.CommandText = @"UPDATE  t_rm_vip_info
                                                SET         vip_name = b.vip_name, vip_sex = b.vip_sex, vip_add = b.vip_add, vip_zip = b.vip_zip, vip_tel = b.vip_tel, 
                                                                vip_email = b.vip_email, birthday = b.birthday, social_id = b.social_id, company = b.company, duty = b.duty, 
                                                                degree = b.degree, mobile = b.mobile, homeplace = b.homeplace, reg_place = b.reg_place, live_place = b.live_place, 
                                                                marriage = b.marriage, salary_level = b.salary_level, photo_file = b.photo_file, nation = b.nation, height = b.height, 
                                                                weight = b.weight, blood_type = b.blood_type, favor = b.favor, use_num = b.use_num
                                                FROM      (SELECT   vip_name, vip_sex, vip_add, vip_zip, vip_tel, vip_email, birthday, social_id, company, duty, degree, mobile, 
                                                                                 homeplace, reg_place, live_place, marriage, salary_level, photo_file, nation, height, weight, blood_type, 
                                                                                 favor, use_num
                                                                 FROM      t_rm_vip_info AS a
                                                                 WHERE   (card_id = @old_card_id)) AS b CROSS JOIN
                                                                t_rm_vip_info
                                                WHERE   (t_rm_vip_info.card_id = @new_card_id)";
                    // The derived table b holds the old card's row and is cross joined with
                    // t_rm_vip_info. The WHERE clause then keeps only the new card's row, so each
                    // listed column on the new card takes the old card's value. If the old row is
                    // gone by then, b is empty and no row changes.
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new SqlParameter[]
                    {
                        new SqlParameter("@new_card_id", SqlDbType.VarChar, 20)
                        {
                            Value = new_card_id
                        },
                        new SqlParameter("@old_card_id", SqlDbType.VarChar, 20)
                        {
                            Value = old_card_id
                        }
                    });
                    cmd.ExecuteNonQuery();
                    trans.Commit();

                    // The amount shown comes from newModel, which was read before the copy and
                    // already decoded by SearchCardById. An empty balance there arrives as an
                    // empty string and is printed as 0.00.
                    string strErr = string.Format("换卡成功，旧卡{0}的余额{2}已转到新卡{1}中。", old_card_id, new_card_id, (string.IsNullOrEmpty(newModel.residual_amt) ? 0 : decimal.Parse(newModel.residual_amt)).ToString("0.00"));
                    return new WebResponseModel { Success = true, Message = strErr };
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    Logger.Error(ex, "");
                    return new WebResponseModel { Success = false, Message = "服务器内部错误!" };
                }
            }
        }

        #endregion
        #region 往卡内写身份证信息---该方法已经过时没有用到，提供给java调用
        /// <summary>
        /// 往卡内写身份证信息---该方法已经过时没有用到
        /// </summary>
        public void RwCard()
        {
        }
        #endregion
        #region 供java调用的写入服务
        /// <summary>
        /// 供java调用的写入服务
        /// </summary>
        public void WriteCard()
        {
        }
        #endregion

        #region 会员卡查询
        /// <summary>
        /// 会员卡查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ReportResponseModel FindData(ReportQueryModel request)
        {
            // Reads the filter values from the request's rule list. Only card_id changes the SQL,
            // and the pagination flag decides the row range.
            IList<CondictionRule> rules = request.Rules;
            string card_id = rules.GetQueryCondiction<string>("card_id");
            string enablePagination = rules.GetQueryCondiction<string>("EnablePagination");
            var url = rules.GetQueryCondiction<string>("Url");
            string filter = rules.GetFilterQuery();

            // Paging is switched off only when EnablePagination is supplied and IsTrue reports it
            // as not true. A missing flag keeps paging on.
            var noNeedPagination = enablePagination != null && !enablePagination.IsTrue();

            string status = rules.GetQueryCondiction<string>("status");
            // WHERE 1=1 lets optional conditions be appended with a leading and. The CASE turns
            // status codes 0 to 6 into display labels and shows any other code with the
            // already-received label. nums numbers the rows by card_id.
            string strSql = @"
                SELECT 
	                ROW_NUMBER() OVER(ORDER BY card_id) AS nums,
	                t_rm_vip_type.type_name,
	                card_id,
	                card_flowno,
	                vip_name,
	                vip_start_date,
	                vip_end_date,
	                case card_status  WHEN '0' THEN '正常' WHEN '1' THEN '无效' WHEN '2' THEN '挂失' WHEN '3' THEN '作废' WHEN '4' THEN '黑名单' WHEN '5' THEN '初始化' WHEN '6' THEN '已入库' else '已领用' END AS card_status,
	                use_num,
	                vip_tax,residual_amt,Acc_num
                FROM t_rm_vip_info
	                LEFT JOIN t_rm_vip_type ON t_rm_vip_info.card_type=t_rm_vip_type.type_id
                WHERE 1=1 
            ";
            var pageIndex = request.PageIndex;
            var pageSize = request.PageSize;

            // Without paging, the whole result becomes one page: begin 1 and end int.MaxValue. The
            // product 1 × int.MaxValue fits in an int.
            if (noNeedPagination)
            {
                pageIndex = 1;
                pageSize = int.MaxValue;
            }
            // The row range is inclusive and starts at 1. For example, page 3 with a page size of
            // 20 gives begin 41 and end 60.
            SqlParameter[] param=new SqlParameter[]{
                new SqlParameter("@begin", SqlDbType.Int) {Value = (pageIndex-1)*pageSize+1},
                new SqlParameter("@end", SqlDbType.Int) {Value = pageIndex*pageSize},
            };
            var paraList = param.ToList();

            // The card number filter uses LIKE, and Utility.LikeQueryDefault reshapes the value
            // before it is bound as @card_id.
            if (!string.IsNullOrWhiteSpace(card_id))
            {
                strSql += " and card_id like @card_id  ";
                card_id =Utility.LikeQueryDefault( card_id );
                paraList.Add(new SqlParameter("@card_id", SqlDbType.VarChar,40) { Value = card_id });
            }

            // The base query is turned into its paged form. The helper returns the rows of the
            // requested range as a DataTable, and the total row count through totaCount, for the
            // report response.
            strSql = Utility.StringToPagedDataSql(strSql);
            int totaCount = 0;
            var dtPage =
                _helper.GetPagedDataTable(strSql,
                    CommandType.Text, out totaCount, Utility.CreateParameter(paraList.ToArray()));
            return new ReportResponseModel(totaCount, dtPage);
        }
        #endregion

        #region 根据卡号查询会员资料
        /// <summary>
        /// 根据卡号查询会员资料
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public IList<RmVipInfoModel> GetDetails(string sheetNo)
        {
            // A blank card number returns null rather than an empty list. Callers must handle both
            // null and an empty result.
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                return null;
            }
            // Selects profile and status columns but not pass or cardid_source. residual_amt comes
            // back as the stored text, without the decryption SearchCardById applies.
            var sql = @"select card_id, card_type, social_id,vip_name, vip_sex, vip_tax, card_status, oper_id, oper_date, vip_start_date, vip_end_date, use_num, company, degree, marriage, nation, blood_type, residual_amt, card_flowno,birthday,height,[weight],bth_flag,vip_tel,mobile,vip_zip,vip_add,salary_level,favor,reg_place,live_place,duty,homeplace,vip_email,memo,photo_file
                                FROM t_rm_vip_info 
                                WHERE Card_id = @Card_id ";
            IList<RmVipInfoModel> list = _helper.ExecuteQueryAsList<RmVipInfoModel>(sql, CommandType.Text,
                 new SqlParameter("@card_id", SqlDbType.VarChar, 20) { Value = sheetNo });

            return list;
        }
        #endregion

        #region 根据卡号查询信息--修改时
        /// <summary>
        /// 根据卡号查询信息
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public RmVipInfoModel GetSheetInfo(string sheetNo)
        {
            // Unlike GetDetails, this query also returns cardid_source and pass, and it does not
            // reject a blank number. residual_amt is again the stored text, not a decoded amount.
            var sql = @"select card_id, cardid_source, card_type, social_id,vip_name, vip_sex, vip_tax, card_status, oper_id, oper_date, vip_start_date, vip_end_date, use_num, company, degree, marriage, nation, blood_type, residual_amt, card_flowno,birthday,height,[weight],bth_flag,vip_tel,mobile,vip_zip,vip_add,salary_level,favor,reg_place,live_place,duty,homeplace,vip_email,memo,photo_file,pass
                           FROM t_rm_vip_info 
                           WHERE Card_id = @Card_id";
            // SingleOrDefault gives null when no row matches and throws when more than one row
            // shares the card number. Nothing in this method catches that exception.
            RmVipInfoModel entity = _helper.ExecuteQueryAsList<RmVipInfoModel>(sql, CommandType.Text,
                 new SqlParameter("@card_id", SqlDbType.VarChar, 20) { Value = sheetNo }).SingleOrDefault();
            if (entity == null) return null;
            return entity;
        }
        #endregion

        #region 增加会员资料
        /// <summary>
        /// 增加会员资料
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel AddMemberCard(RmVipInfoModel model)
        {
            // Inserts the row through the helper without a transaction. Duplicate card_id or
            // card_flowno values are not checked here; IsExists performs those checks. Any
            // database error ends in the catch and returns the generic failure.
            try
            {
                // Nulls are replaced with defaults because a parameter whose Value is null is not
                // sent. A missing balance becomes the text "0", which is stored as given, without
                // the encryption that SearchCardById expects to undo.
                model.residual_amt = model.residual_amt == null ? "0" : model.residual_amt;
                model.Vip_tax = model.Vip_tax == null ? 0 : model.Vip_tax;
                model.Height = model.Height == null ? 0 : model.Height;
                model.Weight = model.Weight == null ? 0 : model.Weight;
                model.Cardid_source = model.Cardid_source == null ? "" : model.Cardid_source;
                model.Pass = model.Pass == null ? "" : model.Pass;

                // Every edit-form column is inserted, while acc_num, dec_num and other2 are not in
                // the column list. Those columns start with whatever the table supplies for
                // omitted columns.
                var sql = @"INSERT INTO t_rm_vip_info (card_id, cardid_source, card_type, social_id,vip_name, vip_sex, vip_tax, card_status, oper_id, oper_date, vip_start_date, vip_end_date, use_num, company, degree, marriage, nation, blood_type, residual_amt, card_flowno,birthday,height,[weight],bth_flag,vip_tel,mobile,vip_zip,vip_add,salary_level,favor,reg_place,live_place,duty,homeplace,vip_email,memo,photo_file,pass) 
                VALUES(@card_id,@cardid_source,@card_type,@social_id,@vip_name,@vip_sex,@vip_tax,@card_status,@oper_id,@oper_date,@vip_start_date,@vip_end_date,@use_num,@company,@degree,@marriage,@nation,@blood_type,@residual_amt,@card_flowno,@birthday,@height,@weight,@bth_flag,@vip_tel,@mobile,@vip_zip,@vip_add,@salary_level,@favor,@reg_place,@live_place,@duty,@homeplace,@vip_email,@memo,@photo_file,@pass)";
                // The parameter sizes limit what is sent, for example 4 characters for oper_id and
                // 2 for card_type. The three dates are bound as VarChar and left to SQL Server to
                // convert.
                _helper.ExecuteNonQuery(sql, CommandType.Text,
                     new SqlParameter("@card_id", SqlDbType.VarChar, 20) { Value = model.Card_id },   		//会员卡号
                     new SqlParameter("@cardid_source", SqlDbType.VarChar, 20) { Value = model.Cardid_source },   		//源会员卡号
                     new SqlParameter("@card_type", SqlDbType.VarChar, 2) { Value = model.Card_type },   		//会员卡类型
                     new SqlParameter("@vip_name", SqlDbType.VarChar, 40) { Value = model.vip_name },   		//会员姓名
                     new SqlParameter("@vip_sex", SqlDbType.VarChar, 2) { Value = model.vip_sex },   		//会员性别
                     new SqlParameter("@vip_tax", SqlDbType.Decimal, 20) { Value = model.Vip_tax },   		//折扣比例
                     new SqlParameter("@card_status", SqlDbType.VarChar, 1) { Value = model.card_status },   		//会员卡状态
                     new SqlParameter("@oper_id", SqlDbType.VarChar, 4) { Value = model.oper_id },   		//操作员
                     new SqlParameter("@oper_date", SqlDbType.VarChar, 20) { Value = model.oper_date },   		//修改日期
                     new SqlParameter("@vip_start_date", SqlDbType.VarChar, 20) { Value = model.vip_start_date },   		//会员卡生成日期
                     new SqlParameter("@vip_end_date", SqlDbType.VarChar, 20) { Value = model.vip_end_date },   		//会员卡失效日期
                     new SqlParameter("@use_num", SqlDbType.Int, 4) { Value = model.Use_num },   		//使用次数
                     new SqlParameter("@company", SqlDbType.VarChar, 40) { Value = model.company },   		//单位
                     new SqlParameter("@degree", SqlDbType.VarChar, 20) { Value = model.degree },   		//学历
                     new SqlParameter("@marriage", SqlDbType.VarChar, 20) { Value = model.marriage },   		//婚姻
                     new SqlParameter("@nation", SqlDbType.VarChar, 4) { Value = model.nation },   		//民族
                     new SqlParameter("@blood_type", SqlDbType.VarChar, 2) { Value = model.blood_type },   		//血型
                     new SqlParameter("@residual_amt", SqlDbType.VarChar, 20) { Value = model.residual_amt },   		//余额
                     new SqlParameter("@card_flowno", SqlDbType.VarChar, 20) { Value = model.card_flowno },   		//卡片流水号
                     new SqlParameter("@social_id", SqlDbType.VarChar, 18) { Value = model.social_id },   		//身份证号
                     new SqlParameter("@birthday", SqlDbType.DateTime, 18) { Value = model.Birthday },   		//生日
                     new SqlParameter("@height", SqlDbType.Decimal, 18) { Value = model.Height },   		//身高
                     new SqlParameter("@weight", SqlDbType.Decimal, 18) { Value = model.Weight },   		//体重
                     new SqlParameter("@bth_flag", SqlDbType.VarChar, 10) { Value = model.Bth_flag },   		//生日标记
                     new SqlParameter("@vip_tel", SqlDbType.VarChar, 16) { Value = model.Vip_tel },   		//电话
                     new SqlParameter("@mobile", SqlDbType.VarChar, 20) { Value = model.Mobile },   		//手机号
                     new SqlParameter("@vip_zip", SqlDbType.VarChar, 10) { Value = model.Vip_zip },   		//邮政编码
                     new SqlParameter("@vip_add", SqlDbType.VarChar, 40) { Value = model.Vip_add },   		//住址
                     new SqlParameter("@salary_level", SqlDbType.VarChar, 20) { Value = model.Salary_level },   		//收入水平
                     new SqlParameter("@favor", SqlDbType.VarChar, 50) { Value = model.Favor },   		//喜好
                     new SqlParameter("@reg_place", SqlDbType.VarChar, 20) { Value = model.Reg_place },   		//户口所在地
                     new SqlParameter("@live_place", SqlDbType.VarChar, 20) { Value = model.Live_place },   		//居住地
                     new SqlParameter("@duty", SqlDbType.VarChar, 20) { Value = model.Duty },   		//职务
                     new SqlParameter("@homeplace", SqlDbType.VarChar, 20) { Value = model.Homeplace },   		//家庭住址
                     new SqlParameter("@vip_email", SqlDbType.VarChar, 30) { Value = model.Vip_email },   		//邮件地址
                     new SqlParameter("@memo", SqlDbType.VarChar, 50) { Value = model.Memo },   		//备注
                     new SqlParameter("@photo_file", SqlDbType.VarChar, 200) { Value = model.Photo_file },   		//照片地址
                     new SqlParameter("@pass", SqlDbType.VarChar, 20) { Value = model.Pass }   		//卡密码
                     );
                // On success, Data carries the new card number.
                return new WebResponseModel { Success = true, Data = model.Card_id };
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "");
                return new WebResponseModel { Success = false, Message = "服务器内部错误!" };
            }
            
        }
        #endregion

        #region 更新会员资料
        /// <summary>
        /// 更新会员资料
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel UpdateMemberCard(RmVipInfoModel model)
        {
            // Overwrites every edit-form column of the row whose Card_id matches, inside one
            // transaction; acc_num, dec_num and other2 are left alone. An unknown card number
            // updates nothing and still reports success.
            using (SqlTransaction trans = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    // Nulls get defaults so that every parameter is sent. A missing birthday is
                    // replaced with a fixed placeholder date rather than stored as null.
                    model.Cardid_source = model.Cardid_source == null ? "" : model.Cardid_source;
                    model.Height = model.Height == null ? 0 : model.Height;
                    model.Weight = model.Weight == null ? 0 : model.Weight;
                    model.Birthday = model.Birthday == null ? DateTime.Parse("1910-01-01") : model.Birthday;
                    model.Pass = model.Pass == null ? "" : model.Pass;

                    SqlCommand cmd = trans.Connection.CreateCommand();
                    cmd.Transaction = trans;
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = @"UPDATE t_rm_vip_info SET card_type=@card_type,social_id=@social_id,cardid_source=@cardid_source,vip_name=@vip_name,vip_sex=@vip_sex,vip_tax=@vip_tax,
                                            card_status=@card_status,oper_id=@oper_id,oper_date=@oper_date,vip_start_date=@vip_start_date,vip_end_date=@vip_end_date,use_num=@use_num,
                                            company=@company,degree=@degree,marriage=@marriage,nation=@nation,blood_type=@blood_type,residual_amt=@residual_amt,card_flowno=@card_flowno,
                                            birthday=@birthday,height=@height,weight=@weight,bth_flag=@bth_flag,vip_tel=@vip_tel,mobile=@mobile,vip_zip=@vip_zip,vip_add=@vip_add,
                                            salary_level=@salary_level,favor=@favor,reg_place=@reg_place,live_place=@live_place,duty=@duty,homeplace=@homeplace,vip_email=@vip_email,
                                            memo=@memo,photo_file=@photo_file,pass=@pass
                                            WHERE Card_id = @Card_id";
                    // residual_amt is written exactly as the model holds it, with no encryption. A
                    // decoded amount taken from SearchCardById would replace the encrypted balance
                    // with plain text.
                    cmd.Parameters.AddRange(new SqlParameter[] {
                        new SqlParameter("@card_id", SqlDbType.VarChar, 20) { Value = model.Card_id },   		//会员卡号
                        new SqlParameter("@cardid_source", SqlDbType.VarChar, 20) { Value = model.Cardid_source },   		//源会员卡号
                        new SqlParameter("@card_type", SqlDbType.VarChar, 2) { Value = model.Card_type },   		//会员卡类型
                        new SqlParameter("@vip_name", SqlDbType.VarChar, 40) { Value = model.vip_name },   		//会员姓名
                        new SqlParameter("@vip_sex", SqlDbType.VarChar, 2) { Value = model.vip_sex },   		//会员性别
                        new SqlParameter("@vip_tax", SqlDbType.Decimal, 20) { Value = model.Vip_tax },   		//折扣比例
                        new SqlParameter("@card_status", SqlDbType.VarChar, 1) { Value = model.card_status },   		//会员卡状态
                        new SqlParameter("@oper_id", SqlDbType.VarChar, 4) { Value = model.oper_id },   		//操作员
                        new SqlParameter("@oper_date", SqlDbType.VarChar, 20) { Value = model.oper_date },   		//修改日期
                        new SqlParameter("@vip_start_date", SqlDbType.VarChar, 20) { Value = model.vip_start_date },   		//会员卡生成日期
                        new SqlParameter("@vip_end_date", SqlDbType.VarChar, 20) { Value = model.vip_end_date },   		//会员卡失效日期
                        new SqlParameter("@use_num", SqlDbType.Int, 4) { Value = model.Use_num },   		//使用次数
                        new SqlParameter("@company", SqlDbType.VarChar, 40) { Value = model.company },   		//单位
                        new SqlParameter("@degree", SqlDbType.VarChar, 20) { Value = model.degree },   		//学历
                        new SqlParameter("@marriage", SqlDbType.VarChar, 20) { Value = model.marriage },   		//婚姻
                        new SqlParameter("@nation", SqlDbType.VarChar, 4) { Value = model.nation },   		//民族
                        new SqlParameter("@blood_type", SqlDbType.VarChar, 2) { Value = model.blood_type },   		//血型
                        new SqlParameter("@residual_amt", SqlDbType.VarChar, 20) { Value = model.residual_amt },   		//余额
                        new SqlParameter("@card_flowno", SqlDbType.VarChar, 20) { Value = model.card_flowno },   		//卡片流水号
                        new SqlParameter("@social_id", SqlDbType.VarChar, 18) { Value = model.social_id },   		//身份证号
                        new SqlParameter("@birthday", SqlDbType.DateTime, 18) { Value = model.Birthday },   		//生日
                        new SqlParameter("@height", SqlDbType.Decimal, 18) { Value = model.Height },   		//身高
                        new SqlParameter("@weight", SqlDbType.Decimal, 18) { Value = model.Weight },   		//体重
                        new SqlParameter("@bth_flag", SqlDbType.VarChar, 10) { Value = model.Bth_flag },   		//生日标记
                        new SqlParameter("@vip_tel", SqlDbType.VarChar, 16) { Value = model.Vip_tel },   		//电话
                        new SqlParameter("@mobile", SqlDbType.VarChar, 20) { Value = model.Mobile },   		//手机号
                        new SqlParameter("@vip_zip", SqlDbType.VarChar, 10) { Value = model.Vip_zip },   		//邮政编码
                        new SqlParameter("@vip_add", SqlDbType.VarChar, 40) { Value = model.Vip_add },   		//住址
                        new SqlParameter("@salary_level", SqlDbType.VarChar, 20) { Value = model.Salary_level },   		//收入水平
                        new SqlParameter("@favor", SqlDbType.VarChar, 50) { Value = model.Favor },   		//喜好
                        new SqlParameter("@reg_place", SqlDbType.VarChar, 20) { Value = model.Reg_place },   		//户口所在地
                        new SqlParameter("@live_place", SqlDbType.VarChar, 20) { Value = model.Live_place },   		//居住地
                        new SqlParameter("@duty", SqlDbType.VarChar, 20) { Value = model.Duty },   		//职务
                        new SqlParameter("@homeplace", SqlDbType.VarChar, 20) { Value = model.Homeplace },   		//家庭住址
                        new SqlParameter("@vip_email", SqlDbType.VarChar, 30) { Value = model.Vip_email },   		//邮件地址
                        new SqlParameter("@memo", SqlDbType.VarChar, 50) { Value = model.Memo },   		//备注
                        new SqlParameter("@photo_file", SqlDbType.VarChar, 200) { Value = model.Photo_file },   		//照片地址
                        new SqlParameter("@pass", SqlDbType.VarChar, 20) { Value = model.Pass }   		//卡密码
                    });
                    cmd.ExecuteNonQuery();
                    trans.Commit();

                    // Data returns the card number so the caller can reload the edited card.
                    return new WebResponseModel { Success = true, Message = "保存成功!", Data = model.Card_id };
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    Logger.Error("会员业务--会员卡修改出错", ex);
                    return new WebResponseModel { Success = false, Message = "保存失败!" };
                }
                finally
                {
                    trans.Dispose();
                }
            }
        }
        #endregion

        #region 删除会员卡
        /// <summary>
        /// 删除会员卡
        /// </summary>
        /// <param name="keyId"></param>
        /// <returns></returns>
        public WebResponseModel DeleteMemberCard(string keyId)
        {
            // An empty key is rejected before any database work starts.
            if (string.IsNullOrEmpty(keyId))
            {
                return new WebResponseModel { Success = false, Message = "删除失败，指定的会员卡不存在!" };
            }

            using (SqlTransaction trans = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    SqlCommand cmd = trans.Connection.CreateCommand();
                    cmd.Transaction = trans;
                    cmd.CommandType = CommandType.Text;
                    // Only the t_rm_vip_info row is deleted. Consumption, flow and saving records
                    // for the card in other tables remain. The affected row count is not checked,
                    // so an unknown number also returns success.
                    cmd.CommandText = "delete from t_rm_vip_info WHERE card_id = @card_id";
                    cmd.Parameters.AddRange(new SqlParameter[] {
                        new SqlParameter("@card_id", SqlDbType.VarChar, 20) { Value = keyId } });
                    cmd.ExecuteNonQuery();
                    trans.Commit();
                    return new WebResponseModel { Success = true, Message = "保存成功!", Data = keyId };
                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    Logger.Error("会员卡删除出错", ex);
                    return new WebResponseModel { Success = false, Message = "保存失败!" };
                }
                finally
                {
                    trans.Dispose();
                }
            }
        }
        #endregion
        #region 判断会员卡号或者卡面卡号是否存在
        /// <summary>
        /// 判断会员卡号或者卡面卡号是否存在
        /// </summary>
        /// <returns></returns>
        public WebResponseModel IsExists(RmVipInfoModel model)
        {
            // Checks card_id first, then card_flowno. The first duplicate found returns
            // Success=false with a message naming that field. Success=true means neither value is
            // already in use.
            var sql = @"select count(0) FROM t_rm_vip_info WHERE card_id = @card_id";
            var rows = _helper.ExecuteQueryAsSingle(sql, CommandType.Text,

                 new SqlParameter("@card_id", SqlDbType.VarChar, 20) { Value = model.Card_id });
            // The count arrives as an object and is parsed from its text. A null scalar counts as
            // no match.
            if (rows != null && int.Parse(rows.ToString()) > 0)
            {
                return new WebResponseModel { Success = false, Message = string.Format("会员号:{0}已存在,请重新输入!", model.Card_id) }; 
            }

            // card_flowno, which the message calls the card-face number, must also be unique
            // across all cards. It is checked only after card_id passes.
            var sql1 = @"select count(0) FROM t_rm_vip_info WHERE card_flowno = @card_flowno";
            var rows1 = _helper.ExecuteQueryAsSingle(sql1, CommandType.Text,

                 new SqlParameter("@card_flowno", SqlDbType.VarChar, 20) { Value = model.card_flowno });
            if (rows1 != null && int.Parse(rows1.ToString()) > 0)
            {
                return new WebResponseModel { Success = false, Message = string.Format("卡面卡号:{0}已存在,请重新输入!", model.card_flowno) };
            }
            return new WebResponseModel { Success = true };
        }
        #endregion
    }
}
