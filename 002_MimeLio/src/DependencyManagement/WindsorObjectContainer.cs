/*
 * Wraps one Castle Windsor container behind IObjectContainer, turning each registration overload
 * into a Windsor component registration and each Get or GetAll into a Resolve call. The overloads
 * differ mainly in lifestyle: keyed singletons, keyed transients, a default-lifestyle concrete
 * type, and service/implementation pairs. Both generic two-type Regist overloads funnel into the
 * Type-based Regist, which registers per web request under the service type's full name. The only
 * state is the container created in the constructor, and a service must be registered before it is
 * resolved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Castle.Core;
using Castle.DynamicProxy;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using AlvaTo;

namespace MimeLio.DependencyManagement
{
    public class WindsorObjectContainer : IObjectContainer
    {
        #region fields
        private IWindsorContainer _container;
        #endregion

        #region constructor
        public WindsorObjectContainer()
        {
            _container = new WindsorContainer();
        }
        #endregion

        #region Register
        public void RegistSingleton<I, T>(string key)
            where I : class
            where T : I
        {

            var registation = Component.For(typeof(I))
                .ImplementedBy(typeof(T))
                .Named(key)
                .LifestyleSingleton();

            _container.Register(registation);
        }
        public void RegistSingleton<I, T>(string key, I instance)
            where I : class
            where T : I
        {
            var registation = Component.For(typeof(I))
                .Instance(instance)
                .Named(key)
                .LifestyleSingleton();

            _container.Register(registation);
        }
        public void Regist<T>(string key)
        {
            // Transient lifestyle: each Get returns a new instance of T, which serves as both
            // service and implementation under the given key.
            _container.Register(Component.For(typeof(T)).LifestyleTransient().Named(key));
        }

        public void Regist<T>() where T : class
        {
            // No name or lifestyle is given, so Windsor's defaults apply: a singleton named after
            // the type.
            _container.Register(Castle.MicroKernel.Registration.Component.For<T>());
        }

        public void Regist<I, T>(IDictionary<string, Type> dependencies = null, params Type[] interceptors) where I : class where T : class, I
        {
            Regist(typeof(I), typeof(T), null, dependencies, interceptors);
        }
        public void Regist<I, T>(params Type[] interceptors)
        {
            Regist(typeof(I), typeof(T), null, null, interceptors);
        }

        public void Regist(Type serviceType, Type implentationType, IDictionary<string, object> args = null, IDictionary<string, Type> dependencies = null, Type[] interceptors = null)
        {
            var registation = Component.For(serviceType).ImplementedBy(implentationType);

            // The callback runs at every resolution and copies each entry into the constructor
            // parameters by name, so a "connectionString" entry fills a constructor parameter with
            // that name.
            if (args != null && args.Keys.Count > 0)
            {
                registation.DynamicParameters((kernel, parameters) =>
                {
                    foreach (var key in args.Keys)
                    {
                        parameters.Add(key, args[key]);
                    }
                });
            }

            if (dependencies != null)
            {
                // Each entry binds the dependency named by its key to the component registered for
                // its Type value.
                var deps = dependencies.Select(d => Dependency.OnComponent(d.Key, d.Value)).ToArray();
                registation.DependsOn(deps);
            }

            if (interceptors != null && interceptors.Length > 0)
            {
                registation = registation.Interceptors(interceptors);
            }

            // The name is the service's full name, and Windsor rejects a second component with the
            // same name, so each service type can pass through this method only once; one instance
            // is shared per web request.
            registation = registation.Named(serviceType.FullName).LifestylePerWebRequest();

            _container.Register(registation);
        }
        #endregion

        #region Remove
        public void Remove<T>(string key)
        {
            // Resolves the current instance (an existing one for singleton or per-request
            // lifestyles) and hands it back to Windsor for release.
            _container.Release(this.Get<T>(key));
        }

        public void Remove<T>()
        {
            _container.Release(this.Get<T>());
        }
        #endregion

        #region Resolve
        public object Get(Type type)
        {
            return _container.Resolve(type);
        }
        public T Get<T>()
        {
            return _container.Resolve<T>();
        }

        public T Get<T>(string key)
        {
            return _container.Resolve<T>(key);
        }

        public T[] GetAll<T>()
        {
            return _container.ResolveAll<T>();
        }

        public object Container { get { return _container; } }
        #endregion
    }
}
