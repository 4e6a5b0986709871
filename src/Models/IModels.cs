namespace Lanravia.Models
{
    /// <summary>
    /// 数据模型标记
    /// </summary>
    public interface IModels
    {
    }
}
