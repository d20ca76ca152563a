/*
 * Defines a dependency-injection container: types are registered by interface and implementation,
 * with optional args, named dependencies and interceptor types. They are then resolved by Type, by
 * generic type or by key. Container exposes the underlying object.
 */
using System;
using System.Collections.Generic;

namespace AlvaTo
{
    /// <summary>
    /// Ioc对象容器
    /// </summary>
    public interface IObjectContainer
    {
        void RegistSingleton<I, T>(string key, I instance)
            where I : class
            where T : I;

        void Regist<I, T>(IDictionary<string, Type> dependencies = null, params Type[] interceptors) where I : class where T : class, I;

        void Regist(Type serviceType, Type implentationType, IDictionary<string, object> args = null, IDictionary<string, Type> dependencies = null, Type[] interceptors = null);

        object Get(Type type);

        T Get<T>();

        T Get<T>(string key);

        /// <summary>
        /// 实际的容器对象
        /// </summary>
        object Container { get; }
    }
}
