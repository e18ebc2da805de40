/*
 * Turns a string into a string of letters, one per character, by encoding each character with the
 * system default code page. A two-byte character is mapped to a lowercase letter by a range
 * lookup, ASCII letters and digits pass through unchanged, a space becomes an underscore, and
 * everything else is dropped.
 */
using System.Text;

namespace eldaria.web
{
    public class PinYin
    {
        public static string GetChineseSpell(string strText)
        {
            // A null input throws here at Length, and an empty string returns an empty result.
            int n = strText.Length;
            string strSpell = "";
            for (int i = 0; i < n; i++)
            {
                strSpell += getSpell(strText.Substring(i, 1));
            }
            return strSpell;
        }

        /// <summary>
        /// 得到一个汉字的拼音第一个字母，如果是一个英文字母则直接返回大写字母
        /// </summary>
        /// <param name="cnChar">单个汉字</param>
        /// <returns>单个大写字母</returns>
        private static string getSpell(string cnChar)
        {
            byte[] arrCN = Encoding.Default.GetBytes(cnChar);
            if (arrCN.Length > 1)
            {
                int area = arrCN[0];
                int pos = arrCN[1];
                // The two bytes are combined with the first byte high, so the bytes 0xB0 and 0xA1
                // give 45217.
                int code = (area << 8) + pos;
                // Range i runs from areacode[i] up to but not including areacode[i+1], and the
                // last range runs up to 55290. Repeated bounds make ranges 8, 20 and 21 empty, so
                // those indexes never match.
                int[] areacode = { 45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 48119, 49062, 49324, 49896, 50371, 50614, 50622, 50906, 51387, 51446, 52218, 52698, 52698, 52698, 52980, 53689, 54481 };
                for (int i = 0; i < 26; i++)
                {
                    int max = 55290;
                    if (i != 25)
                    {
                        max = areacode[i + 1];
                    }
                    if (areacode[i] <= code && code < max)
                    {
                        byte[] bb = new byte[1];
                        // Index i becomes the ASCII letter 97+i, so i = 0 gives "a" and i = 25
                        // gives "z"; the result is always lowercase.
                        bb[0] = (byte)(97 + i);
                        return Encoding.Default.GetString(bb);
                    }
                }
                // A two-byte code outside every range yields an empty string.
                return "";
            }
            else if (arrCN.Length == 1)
            {
                int asc = arrCN[0];
                if ((asc >= 65 && asc <= 90) || (asc >= 97 && asc <= 122) || (asc >= 48 && asc <= 57))
                {
                    // Letters keep the case they came in with.
                    return cnChar;
                }
                else if (asc == 32)
                {
                    return "_";
                }
                else
                {
                    return "";
                }
            }
            else
            {
                return "";
            }
        }
    }
}
