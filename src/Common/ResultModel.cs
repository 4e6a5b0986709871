
/*
 * Result object returned by the operations here and serialized as JSON for API responses; the
 * lowercase property names become the JSON keys as written.
 */
namespace Lanravia
{
    /// <summary>
    /// 统一的操作结果，接口以JSON返回
    /// </summary>
    public class ResultModel
    {
        /// <summary>
        /// 操作命令
        /// </summary>
        public string command { get; set; }
        /// <summary>
        /// 是否成功
        /// </summary>
        public bool success { get; set; }
        /// <summary>
        /// 结果代码
        /// </summary>
        public long code { get; set; }
        /// <summary>
        /// 提示信息
        /// </summary>
        public string showMessage { get; set; } = string.Empty;
        /// <summary>
        /// 返回内容
        /// </summary>
        public object content { get; set; }
        /// <summary>
        /// 提交的语言
        /// </summary>
        public string lang { get; set; } = string.Empty;

        /// <summary>
        /// A new result starts as failed with code 0 until Set is called.
        /// </summary>
        public ResultModel(string command) : this(command, 0, false) { }

        public ResultModel(string command, long code, bool success)
        {
            this.command = command;
            this.code = code;
            this.success = success;
        }

        /// <summary>
        /// 设置结果
        /// </summary>
        public ResultModel Set(bool success, long code, string message, object content = null)
        {
            this.success = success;
            this.code = code;
            this.showMessage = message;
            // content is always overwritten, so a Set without content clears any earlier one.
            // Returning this lets callers write return result.Set(...).
            this.content = content;
            return this;
        }

        /// <summary>
        /// 设置操作命令
        /// </summary>
        public ResultModel Set(string command)
        {
            this.command = command;
            return this;
        }

        /// <summary>
        /// 记录当前提交的语言(lang字段)
        /// </summary>
        public ResultModel SetCurrentPostLang()
        {
            // Copies the POSTed lang field, or "" when it is absent.
            lang = PostHelper.Get("lang", "");
            return this;
        }
    }
}
