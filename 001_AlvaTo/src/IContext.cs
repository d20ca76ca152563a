using EVMETOR.Core.Caching;
using AlvaTo.Models;
using AlvaTo.Models.Sys;

namespace AlvaTo
{
    /// <summary>
    /// 运行上下文
    /// </summary>
    public interface IContext
    {
        /// <summary>
        /// 缓存管理
        /// </summary>
        ICacheManager CacheManager { get; }

        /// <summary>
        /// 当前的操作者信息
        /// </summary>
        OperatorModel CurrentUser { get; }

        /// <summary>
        /// 锁定器内容
        /// </summary>
        LockerInfo LockerData { get; }

        /// <summary>
        /// Ioc容器
        /// </summary>
        IObjectContainer Container { get; }
    }
}
