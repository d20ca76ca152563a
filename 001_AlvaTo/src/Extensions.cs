/*
 * Conversion helpers for values that may be null or DBNull, such as database fields. TryStr,
 * TryInt and TryDec return a default for missing input, and TryDateTime returns null. The numeric
 * helpers remove ￥ and $ signs before they parse.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.Win32;

using Newtonsoft.Json;
using AlvaTo.Utils;

namespace AlvaTo
{
    public static class Extensions
    {
        /// <summary>
        /// object转string，可接收null对象
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string TryStr(object obj)
        {
            // Missing input becomes an empty string, and anything else is trimmed, so " A01 "
            // yields "A01".
            return TryStr(obj, string.Empty);
        }
        public static string TryStr(object obj, string defstr)
        {
            if (object.Equals(obj, DBNull.Value) || obj == null)
            {
                return defstr; //表示传入的数据库字段的值为NULL
            }
            else
            {
                //提供输出显示
                return obj.ToString().Trim();
            }
        }

        /// <summary>
        /// object转DateTime可接收null对象
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static DateTime? TryDateTime(this object obj)
        {
            // An empty string counts as missing here, but a string of only whitespace still goes
            // on to Convert.ToDateTime.
            if (object.Equals(obj, DBNull.Value) || obj == null || object.Equals(obj, string.Empty))
            {
                return null; //表示传入的数据库字段的值为NULL
            }
            else
            {
                return Convert.ToDateTime(obj);
            }
        }
        /// <summary>
        /// object转int可接收null对象
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static int TryInt(object obj)
        {
            return TryInt(obj, 0);
        }
        /// <summary>
        /// object转int可接收null对象，tryout defint
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static int TryInt(object obj, int defInt)
        {
            int value = 0;

            if (obj == null || obj == DBNull.Value || obj.Equals(string.Empty))
            {
                return defInt;
            }

            // Currency signs are removed first, so "￥15" parses as 15.
            obj = obj.ToString().Replace("￥", "").Replace("$", "");
            // Text with a decimal point goes through float first: "12.00" becomes 12f, whose
            // string "12" then parses to 12.
            if (obj.ToString().Contains('.'))
            {
                obj = float.Parse(obj.ToString());
            }

            // Any text that int.TryParse rejects returns defInt rather than throwing.
            return int.TryParse(obj.ToString(), out value) ? value : defInt;
        }
        /// <summary>
        /// object转decimal可接收null对象，tryout defDec
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static decimal TryDec(object obj, decimal defDec = 0)
        {
            decimal value = 0;

            if (obj == null || obj == DBNull.Value || obj.Equals(string.Empty))
            {
                return defDec;
            }

            obj = obj.ToString().Replace("￥", "").Replace("$", "");

            // Unlike TryInt, fractional text is kept, so "$3.50" returns 3.50m, and unparsable
            // text returns defDec.
            return Decimal.TryParse(obj.ToString(), out value) ? value : defDec;
        }
    }
}
