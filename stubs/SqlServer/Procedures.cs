// Stand-in for SQL Server: the stored procedures of the customer's database that the sheet jobs call, written
// from their callers (MimeLio.Common.CommonService) with only what those read:
//  pr_getsheetno(@sheet_id, @branch_no, @v_no output)  the next number of that sheet type and branch:
//      sheet_id + branch_no + yy + a 5-digit serial (e.g. PI0012600001, the shape of the seeded sheet numbers),
//      the serial kept per type and branch in t_standin_sheet_no, so no two new sheets share a number;
//  pr_sheet_approve_check(@trans_no, @sheet_no)  one row (result 'Y'/'N', message): 'N' when the sheet of
//      that type is not in t_pm_sheet_master (receipts PI, requisitions YH), is approved or has no lines;
//  pr_iq_sheet_differ(@sheet_no)  approves the transfer-in confirmation (t_im_sheet_master, trans_no IQ):
//      one row (result, message), 'N' when it is missing or already approved.
// The reporting procedures are in Reports.cs; any other procedure is not held (the server answers error 2812).
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;

namespace SqlServerStandIn
{
    internal static class Procedures
    {
        /// <summary>Runs procedure name; false when the stand-in does not hold it.</summary>
        internal static bool TryRun(Session session, string name, IList<SqlParameter> parameters, List<StatementResult> results, out int returnStatus)
        {
            returnStatus = 0;
            switch (name.Split('.').Last().Trim('[', ']').ToLowerInvariant())
            {
                case "pr_getsheetno":
                    GetSheetNo(session, parameters);
                    return true;
                case "pr_sheet_approve_check":
                    results.Add(ApproveCheck(session, Value(parameters, "trans_no"), Value(parameters, "sheet_no")));
                    return true;
                case "pr_iq_sheet_differ":
                    results.Add(ApproveTransferIn(session, Value(parameters, "sheet_no")));
                    return true;
                default:
                    return Reports.TryRun(session, name, parameters, results);
            }
        }

        static void GetSheetNo(Session session, IList<SqlParameter> parameters)
        {
            string sheetId = Value(parameters, "sheet_id"), branchNo = Value(parameters, "branch_no");
            var output = Find(parameters, "v_no");
            if (output == null) return;
            if (sheetId == null || branchNo == null)
            {
                output.Value = DBNull.Value;   // SQL Server's text + NULL is NULL
                return;
            }
            var serial = Convert.ToInt64(Scalar(session,
                "INSERT INTO t_standin_sheet_no (sheet_id, branch_no, last_no) VALUES (@sheet_id, @branch_no, 1) " +
                "ON CONFLICT (sheet_id, branch_no) DO UPDATE SET last_no = last_no + 1 RETURNING last_no",
                P("@sheet_id", sheetId), P("@branch_no", branchNo)));
            output.Value = sheetId + branchNo + DateTime.Now.ToString("yy") + serial.ToString("00000");
        }

        static StatementResult ApproveCheck(Session session, string transNo, string sheetNo)
        {
            using (var cmd = session.Command(
                "SELECT ifnull(approve_flag, '0'), (SELECT count(*) FROM t_pm_sheet_detail d WHERE d.sheet_no = m.sheet_no) " +
                "FROM t_pm_sheet_master m WHERE m.sheet_no = @sheet_no AND m.trans_no = @trans_no",
                new[] { P("@sheet_no", sheetNo), P("@trans_no", transNo) }))
            using (var reader = cmd.ExecuteReader())
            {
                if (!reader.Read()) return Answer("N", "单据不存在!");
                if (reader.GetString(0) == "1") return Answer("N", "单据已审核!");
                if (reader.GetInt64(1) == 0) return Answer("N", "单据没有商品明细，不能审核!");
            }
            return Answer("Y", "");
        }

        static StatementResult ApproveTransferIn(Session session, string sheetNo)
        {
            const string where = " WHERE sheet_no = @sheet_no AND trans_no = 'IQ'";
            var flag = Scalar(session, "SELECT ifnull(approve_flag, '0') FROM t_im_sheet_master" + where, P("@sheet_no", sheetNo));
            if (flag == null) return Answer("N", "单据不存在!");
            if ((string)flag == "1") return Answer("N", "单据已审核!");
            Scalar(session, "UPDATE t_im_sheet_master SET approve_flag = '1', work_date = @work_date" + where,
                P("@sheet_no", sheetNo), P("@work_date", TSqlFunctions.FormatDate(DateTime.Now)));
            return Answer("Y", "单据审核成功!");
        }

        static StatementResult Answer(string result, string message) => new StatementResult
        {
            Verb = "SELECT",
            Rows = new ResultSet
            {
                Names = new[] { "result", "message" },
                DeclaredTypes = new[] { "varchar(1)", "varchar(100)" },
                Rows = { new object[] { result, message } }
            }
        };

        static DbParameter P(string name, string value) => new SqlParameter(name, (object)value ?? DBNull.Value);

        static object Scalar(Session session, string sql, params DbParameter[] parameters)
        {
            using (var cmd = session.Command(sql, parameters))
                return cmd.ExecuteScalar();
        }

        static SqlParameter Find(IList<SqlParameter> parameters, string name) =>
            parameters?.FirstOrDefault(p => string.Equals((p.ParameterName ?? "").TrimStart('@'), name, StringComparison.OrdinalIgnoreCase));

        static string Value(IList<SqlParameter> parameters, string name)
        {
            var v = Find(parameters, name)?.Value;
            return v == null || v is DBNull ? null : Convert.ToString(v).Trim();
        }
    }
}
