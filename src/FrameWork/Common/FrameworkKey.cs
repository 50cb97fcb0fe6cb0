/*
 * Two compile-time string constants naming appSettings keys; each caller gets a copy of the value
 * when it is compiled.
 */
namespace DotNet.Framework.Common {
    internal class FrameworkKey {
        /// <summary>
        /// 系统配置文件appSettings节点，KEY
        /// </summary>
        public const string SETTINGS_KEY = "settings";
        /// <summary>
        /// 系统配置文件appSettings节点，缓存命名节点，KEY
        /// </summary>
        public const string CACHES_KEY = "caches";
    }
}
