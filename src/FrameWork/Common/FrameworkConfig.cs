/*
 * Reads key/value settings from an XML file whose name comes from the appSettings entry
 * frmeworkConfig, resolved against the application base directory. The first GetValueBy call loads
 * every /Settings/setting element into a static dictionary. Later calls read only that dictionary,
 * so edits to the file are not seen until the application domain restarts.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Xml;

namespace DotNet.Framework.Common {
    internal class FrameworkConfig {
        #region 变量
        private static Dictionary<string, string> dicSettings;
        private static object syncObj = new object();
        #endregion

        #region 获取配置文件中appSettings根节点中的值
        public static string GetValueBy(string key) {
            LoadConfig();
            string value;
            if(dicSettings.TryGetValue(key, out value)) {
                return value;
            } else {
                // A missing key throws instead of returning null, and the message includes the
                // config file name.
                throw new Exception(_SettingsConfigName + "配置文件不存在" + key);
            }
        }
        #endregion

        #region 加载config配置文件
        private static void LoadConfig() {
            if(dicSettings == null) {
                lock(syncObj) {
                    if(dicSettings == null) {
                        // The dictionary is filled before it is assigned, so no thread sees it
                        // part-filled, and a failed load leaves it null to be tried again.
                        Dictionary<string, string> settings = new Dictionary<string, string>();
                        XmlDocument doc = ConfigLoader.Load(_SettingsConfigPath);

                        XmlNodeList nodes = doc.SelectNodes("/Settings/setting");
                        foreach(XmlNode node in nodes) {
                            // An element without a key or value attribute makes the indexer return
                            // null, so this line throws. A duplicate key makes Add throw. Either
                            // way the whole load fails.
                            string key = node.Attributes["key"].Value;
                            string value = node.Attributes["value"].Value;
                            settings.Add(key, value);
                        }
                        dicSettings = settings;
                    }
                }
            }
        }
        #endregion

        #region 配置文件设置
        /// <summary>
        /// 配置文件路径
        /// </summary>
        static string _SettingsConfigPath {
            get {
                // The name is appended directly, so it is a path relative to the application base
                // directory.
                return AppDomain.CurrentDomain.BaseDirectory + _SettingsConfigName;
            }
        }
        /// <summary>
        /// 配置文件名称
        /// </summary>
        static string _SettingsConfigName {
            get {
                string name = ConfigurationManager.AppSettings["frmeworkConfig"];
                if(string.IsNullOrEmpty(name)) {
                    throw new Exception("web.config文件appSettings没有frmeworkConfig节点");
                }
                return name;
            }
        }
        #endregion
    }
}
