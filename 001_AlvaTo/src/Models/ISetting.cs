/*
 * Read-only key/value pair; implementers expose no setters through it.
 */
namespace AlvaTo.Models
{
    /// <summary>
    /// 配置元素
    /// </summary>
    public interface ISetting
    {
        string Key { get; }

        string Value { get; }
    }
}
