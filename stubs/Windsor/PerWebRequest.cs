// Stand-in for the per-web-request lifestyle of Castle Windsor (LifestylePerWebRequest and
// PerWebRequestLifestyleModule), which Windsor 6 moved to a facility package that is not served here.
// A component so registered is scoped to the current HttpContext: one instance per request, released
// when the module ends the scope at EndRequest. The module is registered in Web.config.
using System;
using System.Web;
using Castle.MicroKernel.Context;
using Castle.MicroKernel.Lifestyle;
using Castle.MicroKernel.Lifestyle.Scoped;

namespace Castle.MicroKernel.Lifestyle
{
    public class PerWebRequestLifestyleModule : IHttpModule
    {
        private const string ScopeKey = "castle.per-web-request-lifestyle-scope";

        public void Init(HttpApplication context)
        {
            context.EndRequest += (sender, e) => EndScope(((HttpApplication)sender).Context);
        }

        public void Dispose()
        {
        }

        internal static ILifetimeScope GetScope()
        {
            var context = HttpContext.Current;
            if (context == null)
            {
                throw new InvalidOperationException(
                    "A component with a per-web-request lifestyle was resolved outside a web request.");
            }
            var scope = context.Items[ScopeKey] as ILifetimeScope;
            if (scope == null)
            {
                scope = new DefaultLifetimeScope();
                context.Items[ScopeKey] = scope;
            }
            return scope;
        }

        private static void EndScope(HttpContext context)
        {
            var scope = context.Items[ScopeKey] as ILifetimeScope;
            if (scope != null)
            {
                context.Items.Remove(ScopeKey);
                scope.Dispose();
            }
        }
    }

    public class WebRequestScopeAccessor : IScopeAccessor
    {
        public ILifetimeScope GetScope(CreationContext context)
        {
            return PerWebRequestLifestyleModule.GetScope();
        }

        public void Dispose()
        {
        }
    }
}

namespace Castle.MicroKernel.Registration
{
    public static class PerWebRequestLifestyleExtensions
    {
        public static ComponentRegistration<TService> LifestylePerWebRequest<TService>(this ComponentRegistration<TService> registration)
            where TService : class
        {
            return registration.LifestyleScoped<WebRequestScopeAccessor>();
        }

        public static BasedOnDescriptor LifestylePerWebRequest(this BasedOnDescriptor descriptor)
        {
            return descriptor.LifestyleScoped<WebRequestScopeAccessor>();
        }
    }
}
