namespace DotNet.Framework.Common {
    /// <summary>
    /// 字符串帮助类
    /// </summary>
    public class StringHelper {
        /// <summary>
        /// 取字符串左边的length个字符
        /// </summary>
        /// <param name="str">字符串</param>
        /// <param name="length">字符个数</param>
        public static string Left(string str, int length) {
            return str.Substring(0, length);
        }

        /// <summary>
        /// 取字符串右边的length个字符
        /// </summary>
        /// <param name="str">字符串</param>
        /// <param name="length">字符个数</param>
        public static string Right(string str, int length) {
            return str.Substring(str.Length - length);
        }
    }
}
