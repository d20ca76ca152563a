/*
 * Declares three attributes that only carry values to the members they decorate. LogAttribute
 * holds module, function and description text, and MenuNameAttribute holds one menu name.
 * CacheRemoveableAttribute holds nothing, so its presence alone is the signal. None of them reads
 * or acts on anything itself.
 */
using System;

using Newtonsoft.Json;

namespace AlvaTo
{
    //Log，指示需被记录日志的Controller Action或Action中调用的方法。
    [Serializable]
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class LogAttribute : Attribute
    {
        public String Module { get; set; }
        public String Function { get; set; }
        public String Description { get; set; }

        /// <summary>
        /// Leaves all three properties null, so a use site can set only the ones it needs through
        /// named arguments.
        /// </summary>
        public LogAttribute() { }
        public LogAttribute(String module, String function, String description)
        {
            this.Module = module;
            this.Function = function;
            this.Description = description;
        }
    }

    //MenuName，指示Controller Action对应的菜单名
    [Serializable]
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class MenuNameAttribute : Attribute
    {
        public String MenuName { get; set; }

        public MenuNameAttribute(String menuName)
        {
            this.MenuName = menuName;
        }
    }

    //CacheRemoveable，指示Controller Action中执行的操作将可能使相关缓存失效。
    [Serializable]
    [AttributeUsage(AttributeTargets.Method)]
    public class CacheRemoveableAttribute : Attribute
    {
        public CacheRemoveableAttribute() { }
    }
}
