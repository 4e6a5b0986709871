using System;

namespace Lanravia.Models
{
    /// <summary>
    /// 站点
    /// </summary>
    [Serializable]
    public class WebInfo : IModels
    {
        /// <summary>
        /// 主键
        /// </summary>
        public long ID { get; set; }
        /// <summary>
        /// 站点名称
        /// </summary>
        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// 语言
        /// </summary>
        public string Language { get; set; } = string.Empty;
        /// <summary>
        /// 是否启用
        /// </summary>
        public bool Status { get; set; }
        /// <summary>
        /// 列表搜索栏翻译(原文=>译文)
        /// </summary>
        public MyDictionary<string, string> ListSearchTranslate { get; set; } = new MyDictionary<string, string>();
        /// <summary>
        /// 列表按钮翻译
        /// </summary>
        public MyDictionary<string, string> ListButtonTranslate { get; set; } = new MyDictionary<string, string>();
        /// <summary>
        /// 列表表头翻译
        /// </summary>
        public MyDictionary<string, string> ListGridTranslate { get; set; } = new MyDictionary<string, string>();
        /// <summary>
        /// 提示信息翻译
        /// </summary>
        public MyDictionary<string, string> AlertTranslate { get; set; } = new MyDictionary<string, string>();
        /// <summary>
        /// 添加编辑页翻译
        /// </summary>
        public MyDictionary<string, string> AddEditTranslate { get; set; } = new MyDictionary<string, string>();
    }
}
