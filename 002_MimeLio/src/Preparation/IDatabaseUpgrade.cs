namespace MimeLio.Preparation
{
    /// <summary>
    /// 数据库升级包：启动时按版本找出尚未执行的升级包并执行
    /// </summary>
    public interface IDatabaseUpgrade
    {
        /// <summary>
        /// 升级到的版本号
        /// </summary>
        string Version { get; }

        /// <summary>
        /// 执行升级
        /// </summary>
        void Update();
    }
}
