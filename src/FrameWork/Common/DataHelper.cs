using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace DotNet.Framework.Common {
    public class DataHelper {
        /// <summary>
        /// Parses from the left by default.
        /// </summary>
        public static void ParseNum(string strValue, out decimal? num, out string leftStr) {
            DataHelper.ParseNum("left", strValue, out num, out leftStr);
        }

        /// <summary>
        /// Any direction other than "left" leaves num null and leftStr empty. For "12.5kg", num is
        /// 12.5 and leftStr is "kg", whatever the culture; input such as "1.2.3" makes ToDecimal
        /// throw FormatException.
        /// </summary>
        public static void ParseNum(string direction, string strValue, out decimal? num, out string leftStr) {
            num = null;
            leftStr = string.Empty;
            int numIndex = 0;
            if(direction == "left") {
                foreach(char c in strValue) {
                    if((c >= '0' && c <= '9') || c == '.')//0-9数字
                        numIndex++;
                    else
                        break;
                }
                if(numIndex == 0)
                    leftStr = strValue;
                else {
                    num = Convert.ToDecimal(StringHelper.Left(strValue, numIndex), CultureInfo.InvariantCulture);
                    leftStr = StringHelper.Right(strValue, strValue.Length - numIndex);
                }
            }
        }

        /// <summary>
        /// 去除数字
        /// </summary>
        public static string RemoveNumber(string key) {
            // Strips every digit; for example "a1b2" becomes "ab".
            return Regex.Replace(key, @"[\d]", string.Empty);
        }

        /// <summary>
        /// 去除非数字字符
        /// </summary>
        public static string RemoveNotNumber(string key) {
            // Keeps only digits; for example "a1b2" becomes "12".
            return Regex.Replace(key, "[^\\d]*", "");
        }
    }
}
