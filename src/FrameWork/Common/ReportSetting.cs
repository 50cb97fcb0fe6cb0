/*
 * Describes report exports as an XML-serializable model: a ReportSettings root holding Report
 * elements, each with a Head of named data items and a List of columns.
 * ReportSettingUtil.GetReport loads the file named by the reportConfig appSettings entry. It
 * caches the result under its own key with a dependency on the file and returns the first Report
 * whose name matches.
 */
using System;
using System.Collections.Generic;
using System.Web.Caching;
using System.Xml;
using System.Xml.Serialization;

namespace DotNet.Framework.Common {
    #region 配置

    /// <summary>
    /// 配置文件
    /// </summary>
    public class ReportSettings {
        /// <summary>
        /// 报表项
        /// </summary>
        [XmlElement(ElementName = "Report")]
        public List<Report> Items { get; set; }
    }

    /// <summary>
    /// 报表类
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "Report")]
    public class Report {
        /// <summary>
        /// GetReport compares this with ==, so case matters.
        /// </summary>
        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// The XML element names Head and List differ from the property names Header and Body.
        /// </summary>
        [XmlElement(ElementName = "Head")]
        public Header Header { get; set; }

        [XmlElement(ElementName = "List")]
        public Body Body { get; set; }
    }

    #region 下载头部

    public class Header {
        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }

        [XmlElement(ElementName = "item")]
        public List<HeaderItem> Items { get; set; }
    }

    public class HeaderItem {
        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }

        [XmlAttribute(AttributeName = "data")]
        public string Data { get; set; }
    }

    #endregion

    #region 下载体

    /// <summary>
    /// Body
    /// </summary>
    public class Body {
        /// <summary>
        /// Name
        /// </summary>
        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Items
        /// </summary>
        [XmlElement(ElementName = "column")]
        public List<BodyColumn> Items { get; set; }

    }

    /// <summary>
    /// BodyColumn
    /// </summary>
    public class BodyColumn {
        /// <summary>
        /// Name
        /// </summary>
        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Data
        /// </summary>
        [XmlAttribute(AttributeName = "data")]
        public string Data { get; set; }
    }

    #endregion

    #endregion

    /// <summary>
    /// 报表设置工具类
    /// </summary>
    public class ReportSettingUtil {
        /// <summary>
        /// Kept separate from the print key so both models can sit in the same HttpRuntime.Cache.
        /// </summary>
        private readonly static string CACHE_REPORT_NAME = "JIT_REPORT_KEY_CACHE";

        /// <summary>
        /// There is no blank check here. A null name matches the first Report that has no name
        /// attribute, since null == null, and any other unknown name throws.
        /// </summary>
        public static Report GetReport(string reportName) {
            ReportSettings settings;
            if(!CacheHelper.TryGet(CACHE_REPORT_NAME, out settings)) {
                settings = XmlSerializerHelper.FromXmlFile<ReportSettings>(_SettingsConfigPath);
                // The file dependency evicts the cached settings when the file changes, so edits
                // take effect on the next call without a restart.
                CacheHelper.Insert(CACHE_REPORT_NAME, settings, new CacheDependency(_SettingsConfigPath), DateTime.MaxValue, CacheItemPriority.Normal, null);
            }

            foreach(var item in settings.Items) {
                if(item.Name == reportName) {
                    return item;
                }
            }
            throw new Exception(string.Format("{0}报表配置不存在", reportName));
        }

        #region 配置文件设置

        /// <summary>
        /// 配置文件路径
        /// </summary>
        static string _SettingsConfigPath {
            get {
                return AppDomain.CurrentDomain.BaseDirectory + _SettingsConfigName;
            }
        }
        /// <summary>
        /// 配置文件名称
        /// </summary>
        static string _SettingsConfigName {
            get {
                string name = System.Configuration.ConfigurationManager.AppSettings["reportConfig"];
                if(string.IsNullOrEmpty(name)) {
                    throw new Exception("web.config文件appSettings没有reportConfig节点");
                }
                return name;
            }
        }
        #endregion
    }


    /// <summary>
    /// Holds three settings and has no behaviour; they stay null or zero until set.
    /// </summary>
    public class DataConfigOfReport {
        public string FileName { get; set; }
        public int RangeSize { get; set; }
        public int SheetSize { get; set; }
    }
}
