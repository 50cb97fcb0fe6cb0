/*
 * Reads an XML settings file, located through the framework's "settings" value under the
 * application base directory, and exposes its contents in two shapes. The first shape is flat
 * key/value pairs, returned typed through ConvertUtil. The second is named option groups that fill
 * ASP.NET list controls or map a stored value to its display text. Both shapes are parsed once per
 * node path and kept in CacheHelper with a file dependency, so editing the settings file drops the
 * cached maps and the next call parses it again.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.Caching;
using System.Xml;

namespace DotNet.Framework.Common
{
    public class SettingHelper
    {
        /// <summary>
        /// Any exception from the lookup yields defaultValue, including a missing key, a failed
        /// ConvertUtil conversion or a missing settings file or framework entry.
        /// </summary>
        public static T GetValueBy<T>(string key, T defaultValue)
        {
            try
            {
                return GetValueBy<T>(key);
            }
            catch
            {
                return defaultValue;
            }
        }
        /// <summary>
        /// Unlike TryGet, an absent key throws rather than returning a default.
        /// </summary>
        public static T GetValueBy<T>(string key)
        {
            var maps = LoadConfigs("setting");
            if (maps.TryGetValue(key, out string value))
            {
                return ConvertUtil.ToType<T>(value);
            }
            throw new Exception("setting.config配置文件不存在" + key);
        }
        /// <summary>
        /// Returns false only for an absent key; a value that fails conversion still throws from
        /// ConvertUtil.ToType.
        /// </summary>
        public static bool TryGet<T>(string key, out T value)
        {
            var maps = LoadConfigs("setting");
            if (maps.TryGetValue(key, out string v))
            {
                value = ConvertUtil.ToType<T>(v);
                return true;
            }
            value = default(T);
            return false;
        }
        public static Dictionary<string, string> LoadConfigs(string nodename = "setting")
        {
            Dictionary<string, string> maps;
            // For the default node this key is the settings file name followed by "/setting".
            string cacheKey = _SettingConfigName + "/" + nodename;
            if (!CacheHelper.TryGet(cacheKey, out maps))
            {
                maps = LoadConfig(nodename);
                // The CacheDependency on the file evicts this entry when the settings file
                // changes.
                CacheHelper.Insert(cacheKey, maps, new CacheDependency(_SettingsConfigPath));
            }
            return maps;
        }

        /// <summary>
        /// Selects every /Settings/{nodename} element and takes its key and value attributes. If a
        /// key repeats, the first occurrence wins. An element lacking either attribute makes the
        /// indexer return null and the .Value access throw.
        /// </summary>
        private static Dictionary<string, string> LoadConfig(string nodename = "setting")
        {

            var nodes = new Dictionary<string, string>();
            var doc = ConfigLoader.Load(_SettingsConfigPath);
            var xmlnodelist = doc.SelectNodes("/Settings/" + nodename);

            foreach (XmlNode node in xmlnodelist)
            {
                string key = node.Attributes["key"].Value;
                string value = node.Attributes["value"].Value;
                if (!nodes.ContainsKey(key))
                {
                    nodes.Add(key, value);
                }
            }
            return nodes;
        }

        /// <summary>
        /// 加载checkbox
        /// </summary>
        public static void BindCheckBoxList(CheckBoxList cbxlist, string name, string defaultValue = "", string nodename = "infostatus/info")
        {
            if (cbxlist == null) return;
            cbxlist.Items.Clear();
            if (!String.IsNullOrEmpty(name))
            {
                // Group names are stored lower-cased by LoadMoreConfig, so lower-casing here makes
                // the lookup case-insensitive.
                name = name.ToLower();
                var dicOptions = GetMoreConfig(name, nodename);
                if (dicOptions != null && dicOptions.Count > 0)
                {
                    foreach (string k in dicOptions.Keys)
                    {
                        // Each option's dictionary key becomes the item value and its stored name
                        // becomes the item text, so a child with value "1" and name "Open" gives
                        // text "Open" and value "1".
                        cbxlist.Items.Add(new ListItem(dicOptions[k], k));
                    }
                }
            }
            // A default is applied only when at least one option was loaded.
            if (cbxlist.Items.Count > 0)
            {
                if (!String.IsNullOrEmpty(defaultValue))
                {
                    cbxlist.SelectedValue = defaultValue;
                }
            }
        }

        /// <summary>
        /// 加载RadioButtonList
        /// </summary>
        public static void BindRadioList(RadioButtonList rblist, string name, string defaultValue = "", string nodename = "infostatus/info")
        {
            if (rblist == null) return;
            rblist.Items.Clear();
            if (!String.IsNullOrEmpty(name))
            {
                name = name.ToLower();
                var dicOptions = GetMoreConfig(name, nodename);
                if (dicOptions != null && dicOptions.Count > 0)
                {
                    foreach (string k in dicOptions.Keys)
                    {
                        rblist.Items.Add(new ListItem(dicOptions[k], k));
                    }
                }
            }
            if (rblist.Items.Count > 0)
            {
                if (!String.IsNullOrEmpty(defaultValue))
                {
                    rblist.SelectedValue = defaultValue;
                }
                else
                {
                    rblist.SelectedIndex = 0;
                }
            }
        }
        /// <summary>
        /// 加载下拉列表值【不传值为信息状态】
        /// </summary>
        /// <param name="ddl">下拉控件</param>
        /// <param name="defaultTxt">默认第一项值</param>
        /// <param name="name">名称【不传值为信息状态】</param>
        public static void BindDropList(DropDownList ddl, string name, string defaultTxt = "--全部--", string nodename = "infostatus/info")
        {
            if (ddl == null) return;
            ddl.Items.Clear();
            if (!String.IsNullOrEmpty(name))
            {
                name = name.ToLower();
                var dicOptions = GetMoreConfig(name, nodename);
                if (dicOptions != null && dicOptions.Count > 0)
                {
                    foreach (string k in dicOptions.Keys)
                    {
                        ddl.Items.Add(new ListItem(dicOptions[k], k));
                    }
                }
            }
            // The leading item carries an empty value, so selecting it posts "" and not an option
            // key. It is inserted even when the group has no options.
            if (!String.IsNullOrEmpty(defaultTxt))
            {
                ddl.Items.Insert(0, new ListItem(defaultTxt, String.Empty));
            }
        }

        /// <summary>
        /// Returns "" for blank input, an unknown group or an unknown value. The group name is
        /// matched case-insensitively, but the value must match the stored value exactly.
        /// </summary>
        public static string GetMoreConfigName(string name, string value, string nodename = "infostatus/info")
        {
            string str = "";
            if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(value)) return str;
            name = name.ToLower();
            var dic = GetMoreConfig(name, nodename);
            if (dic == null || dic.Count == 0) return str;
            if (!dic.ContainsKey(value)) return str;
            return dic[value];
        }

        /// <summary>
        /// Never returns null: every miss gives a new empty dictionary. A hit returns the cached
        /// inner dictionary itself.
        /// </summary>
        public static Dictionary<string, string> GetMoreConfig(string name, string nodename = "infostatus/info")
        {
            Dictionary<string, string> nodes = new Dictionary<string, string>();
            if (string.IsNullOrWhiteSpace(name)) return nodes;
            name = name.ToLower();
            var dic = LoadMoreConfig(nodename);
            if (dic == null || dic.Count == 0) return nodes;
            if (!dic.ContainsKey(name)) return nodes;
            return dic[name];

        }
        /// <summary>
        /// 加载多级配置节点
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> LoadMoreConfig(string nodename = "infostatus/info")
        {
            string cacheKey = _SettingConfigName + "/" + nodename;
            Dictionary<string, Dictionary<string, string>> dicRst = new Dictionary<string, Dictionary<string, string>>();
            if (CacheHelper.TryGet(cacheKey, out dicRst)) return dicRst;
            // A cache miss can leave the out value null, so a fresh map is created before parsing.
            if (dicRst == null)
            {
                dicRst = new Dictionary<string, Dictionary<string, string>>();
            }

            var doc = ConfigLoader.Load(_SettingsConfigPath);

            
            XmlNodeList xmlnodelist = doc.SelectNodes("/Settings/" + nodename);

            foreach (XmlNode mainNode in xmlnodelist)
            {
                string MNName = mainNode.Attributes["name"].Value;
                if (string.IsNullOrWhiteSpace(MNName)) continue;
                // The first group with a given lower-cased name wins, and later duplicates are
                // ignored. A group element with no child nodes at all is skipped entirely.
                if (dicRst.ContainsKey(MNName.ToLower()) || !mainNode.HasChildNodes) continue;
                MNName = MNName.ToLower();

                Dictionary<string, string> dicSon = new Dictionary<string, string>();
                foreach (XmlNode mainSonNode in mainNode.ChildNodes)
                {
                    // Comments and other non-element nodes carry no option.
                    if (mainSonNode.NodeType != XmlNodeType.Element) continue;
                    string value = mainSonNode.Attributes["value"].Value;
                    string name = mainSonNode.Attributes["name"].Value;

                    if (string.IsNullOrWhiteSpace(value) || string.IsNullOrWhiteSpace(MNName)) continue;
                    // Within a group, the first child with a given value wins.
                    if (dicSon.ContainsKey(value)) continue;
                    dicSon.Add(value, name);
                }
                dicRst.Add(MNName, dicSon);
            }
            // The whole parsed map is cached, including empty groups, under the same file
            // dependency as LoadConfigs.
            CacheHelper.Insert(cacheKey, dicRst, new CacheDependency(_SettingsConfigPath));
            return dicRst;
        }
        private static string _SettingsConfigPath
        {
            get
            {
                // The name is appended directly to BaseDirectory, so it is resolved relative to
                // the application root.
                return AppDomain.CurrentDomain.BaseDirectory + _SettingConfigName;
            }
        }

        private static string _SettingConfigName
        {
            get
            {

                // Read on every access, so each path or cache-key computation consults
                // FrameworkConfig again. A missing or empty entry throws here, before any settings
                // lookup happens.
                string name = FrameworkConfig.GetValueBy("settings");
                if (String.IsNullOrEmpty(name))
                    throw new Exception("framework不存在settings节点");

                return name;
            }
        }
    }
}
