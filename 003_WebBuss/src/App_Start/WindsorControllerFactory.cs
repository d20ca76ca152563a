/*
 * Makes ASP.NET MVC build controllers through a Castle Windsor container. RegistControllers takes
 * the container held by ObjectContainerManager, registers this assembly's controllers with a
 * per-web-request lifestyle and installs this factory, so it has to run at startup before requests
 * arrive. For each request, GetControllerInstance resolves registered types from the container and
 * otherwise falls back to MVC's default creation. ReleaseController hands each controller back to
 * the container.
 */
using System;
using System.Web.Mvc;
using System.Web.Routing;

using Castle.MicroKernel.Registration;
using Castle.Windsor;

using MimeLio.DependencyManagement;

namespace WebBuss.App_Start
{
    public class WindsorControllerFactory : DefaultControllerFactory
    {
        /// <summary>
        /// Controllers are resolved from and released to this container, which RegistControllers
        /// supplies.
        /// </summary>
        private readonly IWindsorContainer _container;

        public WindsorControllerFactory(IWindsorContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// Releasing through the container lets Windsor end the tracked instance and any disposable
        /// dependencies it created for it.
        /// </summary>
        public override void ReleaseController(IController controller)
        {
            _container.Release(controller);
        }

        protected override IController GetControllerInstance(RequestContext requestContext, Type controllerType)
        {
            try
            {
                // MVC passes a null type when no controller matches the URL, so such requests go
                // to ErrorController.
                if (controllerType == null)
                    controllerType = typeof(Controllers.ErrorController);

                if (controllerType != null)
                {
                    // Registered controllers get their constructor dependencies injected.
                    // Unregistered ones are created by DefaultControllerFactory, which needs a
                    // parameterless constructor.
                    if (_container.Kernel.HasComponent(controllerType))
                        return (IController)_container.Resolve(controllerType);
                    else
                        return base.GetControllerInstance(requestContext, controllerType);
                }
                return null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static void RegistControllers()
        {
            // If the current container is not a WindsorContainer, the cast yields null and the
            // Register call below throws a NullReferenceException.
            var c = ObjectContainerManager.GetCurrentObjectContainer().Container as WindsorContainer;
            c.Register(Component.For<Controllers.HomeController>().LifestylePerWebRequest());

            // Picks up each class in this assembly that implements IController and whose name ends
            // in "Controller".
            c.Register(
                Classes.FromThisAssembly()
                        .BasedOn<IController>()
                        .If(q => q.Name.EndsWith("Controller"))
                        .LifestylePerWebRequest());

            // The factory set on ControllerBuilder.Current is used for every later controller
            // request in the application.
            var controllerFactory = new WindsorControllerFactory(c);
            ControllerBuilder.Current.SetControllerFactory(controllerFactory);
        }

    }
}
