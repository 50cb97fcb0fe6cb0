using System;

namespace DotNet.Framework.Common {
    /// <summary>
    /// 类型转换帮助类
    /// </summary>
    public class ConvertUtil {
        /// <summary>
        /// 将对象转换为指定类型。An object that already is T comes back as it is; anything else goes
        /// through Convert.ChangeType in the current culture, to the underlying type for a nullable T.
        /// A value that cannot be converted throws.
        /// </summary>
        /// <param name="value">要转换的对象</param>
        public static T ToType<T>(object value) {
            if(value is T) {
                return (T)value;
            }
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(value, type);
        }

        /// <summary>
        /// 将对象转换为指定类型，无法转换时返回默认值。
        /// </summary>
        /// <param name="value">要转换的对象</param>
        /// <param name="defaultValue">无法转换时返回的值</param>
        public static T ToType<T>(object value, T defaultValue) {
            try {
                return ToType<T>(value);
            } catch {
                return defaultValue;
            }
        }
    }
}
