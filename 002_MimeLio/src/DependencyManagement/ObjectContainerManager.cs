/*
 * Creates the application's IoC container once and hands the same instance to every caller. The
 * container type name is read from Config.Instance.OjectContainerType, resolved with Type.GetType
 * and instantiated through its parameterless constructor.
 */
using System;
using AlvaTo;


namespace MimeLio.DependencyManagement {
    public static class ObjectContainerManager {
        private static IObjectContainer _instanceObjectContainer = null;

        /// <summary>
        /// Lock object
        /// </summary>
        private static object _lockObject = new object();

        /// <summary>
        /// 获取当前对象容器
        /// </summary>
        /// <returns></returns>
        public static IObjectContainer GetCurrentObjectContainer() {
            // Double-checked lock. The outer test avoids locking once the container exists, and
            // the inner test stops two threads that both saw null from creating two containers.
            if (_instanceObjectContainer == null) {
                lock (_lockObject) {
                    if (_instanceObjectContainer == null)
                        _instanceObjectContainer = CreateObjectContainer();
                }
            }

            return _instanceObjectContainer;
        }

        /// <summary>
        /// 创建当前的容器
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.Exception">
        /// 在读取或创建container类型错误时出现异常。
        /// </exception>
        private static IObjectContainer CreateObjectContainer() {
            try {
                string containerType = Config.Instance.OjectContainerType;
                if (string.IsNullOrEmpty(containerType)) {
                    throw new Exception("必须在config文件中设置ioc容器名称");
                }

                // Type.GetType needs an assembly-qualified name for types outside the calling
                // assembly and mscorlib. An unresolved name gives null, and Activator then throws.
                Type type = Type.GetType(containerType);

                IObjectContainer container = Activator.CreateInstance(type) as IObjectContainer;
                if (container == null) {
                    throw new Exception("无法实例化IOC对象容器:" + containerType);
                }

                return container;
            } catch (Exception ex) {
                // A failure with an inner exception rethrows that inner exception, such as a
                // constructor's own exception wrapped by Activator. Any other failure, including
                // the two messages thrown above, is replaced by a generic configuration error.
                if (ex.InnerException != null) {
                    throw ex.InnerException; 
                } else {
                    throw new Exception("IOC容器实例化错误，请检查配置文件是否正确");
                }
            }
        }
    }
}
