/*
 * Replaces the builder's text with its ASCII letters and digits plus one capital initial per
 * Chinese character. The initial is found by reading the character's two GB2312 bytes as a
 * big-endian number and looking that number up in the Starts ranges.
 */
using System.Text;

namespace WebBussSetup
{
    /// <summary>
    /// 汉字转拼音首字母（GB2312 一级汉字按拼音排序，按区位码范围取首字母）
    /// </summary>
    public static class SIPinYinHelper
    {
        /// <summary>
        /// Ascending range starts, paired by index with Letters; a code takes the letter of the
        /// last start that is not above it.
        /// </summary>
        private static readonly int[] Starts = { 45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 49062, 49324, 49896, 50371, 50614, 50622, 50906, 51387, 51446, 52218, 52698, 52980, 53689, 54481 };
        private const string Letters = "ABCDEFGHJKLMNOPQRSTWXYZ";
        private const int End = 55289;

        /// <summary>
        /// 把 sb 中的名称就地换成拼音首字母（mode 3：首字母）；字母和数字原样保留，其它字符略去
        /// </summary>
        public static void getpy(StringBuilder sb, int mode)
        {
            Encoding gb = Encoding.GetEncoding("gb2312");
            StringBuilder result = new StringBuilder();
            foreach (char c in sb.ToString())
            {
                if (c < 128)
                {
                    if (char.IsLetterOrDigit(c))
                    {
                        result.Append(c);
                    }
                    continue;
                }
                byte[] b = gb.GetBytes(c.ToString());
                if (b.Length != 2)
                {
                    continue;
                }
                int code = b[0] * 256 + b[1];
                // Example: scanning down, code 45300 first meets 45253 at index 1, giving 'B'; a
                // code below 45217 or above End adds nothing.
                for (int i = Starts.Length - 1; i >= 0; i--)
                {
                    if (code >= Starts[i])
                    {
                        if (code <= End)
                        {
                            result.Append(Letters[i]);
                        }
                        break;
                    }
                }
            }
            sb.Clear().Append(result.ToString());
        }
    }
}
