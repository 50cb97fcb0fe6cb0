using System;
using System.Collections;
using System.Web;
using System.Web.Caching;

namespace DotNet.Framework.Common {
    /// <summary>
    /// Cache帮助类
    /// </summary>
    public class CacheHelper {
        #region 添加缓存
        /// <summary>
        /// 添加新项到Cache缓存，如果缓存模块中已存在相同key缓存对象则保留原对象
        /// </summary>
        /// <param name="key">键名</param>
        /// <param name="value">保存的对象</param>
        /// <param name="expirationDate">与缓存项相关的时间</param>
        public static void Add(string key, object value, DateTime expirationDate) {
            // Absolute expiration only; sliding expiration is switched off.
            Add(key, value, null, expirationDate, CacheItemPriority.Normal, null);
        }

        /// <summary>
        /// 添加新项到Cache缓存，如果缓存模块中已存在相同key缓存对象则保留原对象
        /// </summary>
        /// <param name="key">键名</param>
        /// <param name="value">保存的对象</param>
        /// <param name="timeSpan">时间间隔</param>
        public static void Add(string key, object value, TimeSpan timeSpan) {
            // Sliding expiration only; the item expires after timeSpan with no access, and
            // absolute expiration is switched off.
            Add(key, value, null, timeSpan, CacheItemPriority.Normal, null);
        }

        /// <summary>
        /// 添加新项到Cache缓存，如果缓存模块中已存在相同key缓存对象则保留原对象
        /// </summary>
        /// <param name="key">键名</param>
        /// <param name="value">保存的对象</param>
        /// <param name="dependency">此缓存项的文件或缓存键依赖项</param>
        /// <param name="expirationDate">与缓存项相关的时间</param>
        /// <param name="priority">该项相对于存储在“缓存”中的其他项的相对优先级</param>
        /// <param name="callback">删除缓存项时要调用的委托</param>
        public static void Add(string key, object value, CacheDependency dependency, DateTime expirationDate, CacheItemPriority priority, CacheItemRemovedCallback callback) {
            // Cache.Add leaves an existing item with the same key in place and does not refresh
            // its expiry.
            HttpRuntime.Cache.Add(key, value, dependency, expirationDate, Cache.NoSlidingExpiration, priority, callback);
        }

        /// <summary>
        /// 添加新项到Cache缓存，如果缓存模块中已存在相同key缓存对象则保留原对象
        /// </summary>
        /// <param name="key">键名</param>
        /// <param name="value">保存的对象</param>
        /// <param name="dependency">此缓存项的文件或缓存键依赖项</param>
        /// <param name="timeSpan">时间间隔</param>
        /// <param name="priority">该项相对于存储在“缓存”中的其他项的相对优先级</param>
        /// <param name="callback">删除缓存项时要调用的委托</param>
        public static void Add(string key, object value, CacheDependency dependency, TimeSpan timeSpan, CacheItemPriority priority, CacheItemRemovedCallback callback) {
            // A timeSpan over one year or below zero makes Cache.Add throw
            // ArgumentOutOfRangeException.
            HttpRuntime.Cache.Add(key, value, dependency, Cache.NoAbsoluteExpiration, timeSpan, priority, callback);
        }
        #endregion

        #region 更新缓存
        /// <summary>
        /// 将项添加或插入到 Cache 中，并替换同一键名的 Cache 项。
        /// </summary>
        /// <param name="key">键名</param>
        /// <param name="value">保存的对象</param>
        /// <param name="expirationDate">与缓存项相关的时间</param>
        public static void Insert(string key, object value, DateTime expirationDate) {
            Insert(key, value, null, expirationDate, CacheItemPriority.Normal, null);
        }

        /// <summary>
        /// 将项添加或插入到 Cache 中，并替换同一键名的 Cache 项。
        /// </summary>
        /// <param name="key">键名</param>
        /// <param name="value">保存的对象</param>
        /// <param name="timeSpan">时间间隔</param>
        public static void Insert(string key, object value, TimeSpan timeSpan) {
            Insert(key, value, null, timeSpan, CacheItemPriority.Normal, null);
        }

        /// <summary>
        /// 将项添加或插入到 Cache 中，并替换同一键名的 Cache 项。
        /// </summary>
        /// <param name="key">键名</param>
        /// <param name="value">保存的对象</param>
        /// <param name="dependency">此缓存项的文件或缓存键依赖项</param>
        public static void Insert(string key, object value, CacheDependency dependency) {
            // No time-based expiry; the item stays until its dependency changes or it is removed.
            Insert(key, value, dependency, Cache.NoAbsoluteExpiration, CacheItemPriority.Normal, null);
        }

        /// <summary>
        /// 将项添加或插入到 Cache 中，并替换同一键名的 Cache 项。
        /// </summary>
        /// <param name="key">键名</param>
        /// <param name="value">保存的对象</param>
        /// <param name="dependency">此缓存项的文件或缓存键依赖项</param>
        /// <param name="expirationDate">与缓存项相关的时间</param>
        /// <param name="priority">该项相对于存储在“缓存”中的其他项的相对优先级</param>
        /// <param name="callback">删除缓存项时要调用的委托</param>
        public static void Insert(string key, object value, CacheDependency dependency, DateTime expirationDate, CacheItemPriority priority, CacheItemRemovedCallback callback) {
            // Cache.Insert replaces an existing item under the same key, which fires that item's
            // removed callback.
            HttpRuntime.Cache.Insert(key, value, dependency, expirationDate, Cache.NoSlidingExpiration, priority, callback);
        }

        /// <summary>
        /// 将项添加或插入到 Cache 中，并替换同一键名的 Cache 项。
        /// </summary>
        /// <param name="key">键名</param>
        /// <param name="value">保存的对象</param>
        /// <param name="dependency">此缓存项的文件或缓存键依赖项</param>
        /// <param name="timeSpan">时间间隔</param>
        /// <param name="priority">该项相对于存储在“缓存”中的其他项的相对优先级</param>
        /// <param name="callback">删除缓存项时要调用的委托</param>
        public static void Insert(string key, object value, CacheDependency dependency, TimeSpan timeSpan, CacheItemPriority priority, CacheItemRemovedCallback callback) {
            HttpRuntime.Cache.Insert(key, value, dependency, Cache.NoAbsoluteExpiration, timeSpan, priority, callback);
        }
        #endregion

        #region 查找缓存
        /// <summary>
        /// 从Cache缓存模块获取指定key对应的缓存信息。
        /// </summary>
        public static bool TryGet<T>(string key, out T value) {
            var objValue = HttpRuntime.Cache.Get(key);
            if(objValue == null) {
                value = default(T);
                return false;
            } else {
                // Converts through ConvertUtil.ToType, so the result can differ from the object
                // that was stored.
                value = ConvertUtil.ToType<T>(objValue);
                return true;
            }
        }
        #endregion

        #region 移除缓存
        /// <summary>
        /// 从Cache缓存模块移除指定key对应的缓存，存在时返回true，不存在返回false。
        /// </summary>
        public static bool Remove(string key) {
            // Returns true only if the key was present at the moment of removal.
            object obj = HttpRuntime.Cache.Remove(key);
            return obj != null;
        }
        #endregion

        #region 移除全部缓存
        /// <summary>
        /// 移除Cache缓存模块中的全部缓存。
        /// </summary>
        public static void Clear() {
            // Items can expire or be added by other requests while this enumerates, so the cache
            // may not be empty when it returns.
            IDictionaryEnumerator CacheEnum = HttpRuntime.Cache.GetEnumerator();
            while(CacheEnum.MoveNext()) {
                HttpRuntime.Cache.Remove(CacheEnum.Key.ToString());
            }
        }
        #endregion

        #region 统计缓存个数
        /// <summary>
        /// 统计缓存个数
        /// </summary>
        public static int Count {
            get {
                return HttpRuntime.Cache.Count;
            }
        }
        #endregion
    }
}
