/*
 * Describes print layouts as an XML-serializable object model and looks one up by name.
 * PrintSettingUtil.GetReport deserializes the file named by the printConfig appSettings entry. It
 * keeps the result in the ASP.NET cache under one fixed key, with a dependency on that file, and
 * scans the PS entries for the requested name. Every layout value, including sizes and offsets, is
 * kept as a string, so callers must parse numbers themselves.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Caching;
using System.Xml.Serialization;

namespace DotNet.Framework.Common
{
    #region 打印配置
    /// <summary>
    ///打印配置
    /// </summary>
    public class PrintSettings
    {
        /// <summary>
        /// XmlElement on a list means each PS element sits directly under the root with no wrapping
        /// element. Their order in the file is both the list order and the search order.
        /// </summary>
        [XmlElement(ElementName="PS")]
        public List<PS_Info> Items { get; set; }
    }
    
    /// <summary>
    /// PS_Info
    /// </summary>
    public class PS_Info
    {

        /// <summary>
        /// GetReport matches this name case-sensitively.
        /// </summary>
        [XmlAttribute(AttributeName="name")]
        public string Name { get; set; }

        [XmlAttribute(AttributeName="a4Height")]
        public string A4Height { get; set; }

        [XmlElement(ElementName="img")]
        public PE_Img Img { get; set; }

        [XmlElement(ElementName = "barcode")]
        public PE_Barcode barcode { get; set; }

        /// <summary>
        /// Head, List and Tail are single child elements, and one that is absent from the file
        /// leaves its property null.
        /// </summary>
        [XmlElement(ElementName="Head")]
        public PE_Head Head { get; set; }

        [XmlElement(ElementName="List")]
        public PE_List List { get; set; }

        [XmlElement(ElementName="Tail")]
        public PE_Tail Tail { get; set; }
    }

    /// <summary>
    /// PE_Img
    /// </summary>
    public class PE_Img
    {
        [XmlAttribute(AttributeName="file")]
        public string File { get; set; }
        
        [XmlAttribute(AttributeName="width")]
        public string Width { get; set; }
        
        [XmlAttribute(AttributeName="height")]
        public string Height { get; set; }
    }

    /// <summary>
    /// PE_Barcode
    /// </summary>
    public class PE_Barcode
    {
        [XmlAttribute(AttributeName="url")]
        public string Url { get; set; }

        [XmlAttribute(AttributeName="data")]
        public string Data { get; set; }

        [XmlAttribute(AttributeName="left")]
        public string Left { get; set; }

        [XmlAttribute(AttributeName="top")]
        public string Top { get; set; }
    }

    /// <summary>
    /// PE_Head
    /// </summary>
    public class PE_Head
    {
        [XmlAttribute(AttributeName="name")]
        public string Name { get; set; }

        [XmlAttribute(AttributeName="file")]
        public string File { get; set; }

        [XmlAttribute(AttributeName="width")]
        public string Width { get; set; }

        [XmlAttribute(AttributeName="height")]
        public string Height { get; set; }

        [XmlAttribute(AttributeName="imgLeft")]
        public string ImgLeft { get; set; }

        [XmlAttribute(AttributeName="imgTop")]
        public string ImgTop { get; set; }

        /// <summary>
        /// Every item child maps into this list in file order, each one a field placed by its left,
        /// top, width and height.
        /// </summary>
        [XmlElement(ElementName="item")]
        public List<PE_Item> dataList { get; set; }

    }
    /// <summary>
    /// PE_List
    /// </summary>
    public class PE_List
    {
        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }
        
        [XmlAttribute(AttributeName="file")]
        public string File { get; set; }

        [XmlAttribute(AttributeName="width")]
        public string Width { get; set; }

        [XmlAttribute(AttributeName="imgLeft")]
        public string ImgLeft { get; set; }

        [XmlAttribute(AttributeName="imgTop")]
        public string ImgTop { get; set; }

        [XmlAttribute(AttributeName="left")]
        public string Left { get; set; }

        [XmlAttribute(AttributeName="top")]
        public string Top { get; set; }

        [XmlAttribute(AttributeName="lineHeight")]
        public string LineHeight { get; set; }

        [XmlAttribute(AttributeName="pageSize")]
        public string PageSize { get; set; }

        [XmlAttribute(AttributeName="totalWidth")]
        public string TotalWidth { get; set; }


        [XmlElement(ElementName="item")]
        public List<PE_Item> dataList{get;set;}

    }

    /// <summary>
    /// PE_Tail
    /// </summary>
    public class PE_Tail
    {
        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }
        
        [XmlAttribute(AttributeName="file")]
        public string File { get; set; }

        [XmlAttribute(AttributeName="width")]
        public string Width { get; set; }

        [XmlAttribute(AttributeName="height")]
        public string Height { get; set; }

        [XmlAttribute(AttributeName="imgLeft")]
        public string ImgLeft { get; set; }

        /// <summary>
        /// Tail reads imgTopRelative where Head and List read imgTop, so the XML must use this
        /// attribute name or the value stays null.
        /// </summary>
        [XmlAttribute(AttributeName="imgTopRelative")]
        public string ImgTopRelative { get; set; }

        [XmlElement(ElementName="item")]
        public List<PE_Item> dataList{get;set;}

    }

    /// <summary>
    /// PE_Item
    /// </summary>
    public class PE_Item
    {
        [XmlAttribute(AttributeName="desc")]
        public string Desc { get; set; }

        [XmlAttribute(AttributeName="data")]
        public string Data { get; set; }

        [XmlAttribute(AttributeName="left")]
        public string Left { get; set; }

        [XmlAttribute(AttributeName="top")]
        public string Top { get; set; }

        [XmlAttribute(AttributeName="width")]
        public string Width { get; set; }

        [XmlAttribute(AttributeName="height")]
        public string Height { get; set; }
    }
    #endregion

    #region 配置工具类
    /// <summary>
    /// 打印设置工具类
    /// </summary>
    public class PrintSettingUtil
    {
        /// <summary>
        /// HttpRuntime.Cache is shared across the application domain, so this key must differ from
        /// every other key stored there, including the report key.
        /// </summary>
        private readonly static string CACHE_PRINT_NAME = "JIT_PRINT_KEY_CACHE";

        public static PS_Info GetReport(string reportName)
        {
            #region 验证
            // Null, empty or whitespace names return null, while an unknown name throws.
            if(string.IsNullOrWhiteSpace(reportName))
            {
                return null;
            }
            #endregion

            PrintSettings settings;
            // On a cache miss the file is read and inserted. If two requests miss together, each
            // reads the file, and the later Insert replaces the earlier entry.
            if(!CacheHelper.TryGet(CACHE_PRINT_NAME, out settings))
            {
                settings = XmlSerializerHelper.FromXmlFile<PrintSettings>(_SettingsConfigPath);
                // DateTime.MaxValue with no sliding expiry sets no time limit. The CacheDependency
                // evicts the entry when the file changes, so the next call reloads it.
                CacheHelper.Insert(CACHE_PRINT_NAME, settings, new CacheDependency(_SettingsConfigPath), DateTime.MaxValue, CacheItemPriority.Normal, null);
            }
            foreach(var item in settings.Items)
            {
                // The first layout whose name matches exactly wins, so later duplicates are never
                // returned.
                if(item.Name == reportName)
                {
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
                // Only read on a cache miss, and throws there if the printConfig appSettings entry
                // is missing or empty.
                return AppDomain.CurrentDomain.BaseDirectory + _SettingsConfigName;
            }
        }
        /// <summary>
        /// 配置文件名称
        /// </summary>
        static string _SettingsConfigName {
            get {
                string name = System.Configuration.ConfigurationManager.AppSettings["printConfig"];
                if(string.IsNullOrEmpty(name)) {
                    throw new Exception("web.config文件appSettings没有printConfig节点");
                }
                return name;
            }
        }
        #endregion
    }
    #endregion
}
