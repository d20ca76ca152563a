/*
 * Interceptor that evicts cache entries after a call. Once the method has run, if it carries
 * CacheRemoveableAttribute and returns a successful WebResponseModel, each key listed in CacheKeys
 * is removed from the injected cache manager.
 */
using Castle.DynamicProxy;
using EVMETOR.Core.Caching;
using System.Collections.Generic;
using System.Reflection;
using AlvaTo;
using AlvaTo.Models;

namespace MimeLio.DependencyManagement
{
    public class CacheUpdateNotifier : IInterceptor
    {
        private EVMETOR.Core.Caching.ICacheManager _cacheManager;
        public CacheUpdateNotifier(ICacheManager cacheManager)
        {
            _cacheManager = cacheManager;
        }
        public void Intercept(IInvocation invocation)
        {
            // Proceeds first so keys are removed only after the call completes. An exception from
            // the call skips eviction.
            invocation.Proceed();

            var attrib = invocation.Method.GetCustomAttribute<AlvaTo.CacheRemoveableAttribute>(false);
            if (attrib == null)
            {
                return;
            }

            var response = invocation.ReturnValue as WebResponseModel;
            if (response == null)
            {
                return;
            }

            if (response.Success)
            {
                if (response.CacheKeys != null)
                {
                    foreach (var key in response.CacheKeys)
                    {
                        _cacheManager.Remove(key);
                    }
                }
            }
        }



    }
}
