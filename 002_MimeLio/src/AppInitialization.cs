/*
 * Instantiates each startup-task type found by the type finder and runs the tasks in ascending
 * Order, timing each and logging the result. A task that throws is logged and wrapped in an
 * ApplicationException stored in application state, and the remaining tasks still run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EVMETOR.Core;
using EVMETOR.Core.Utils;
using Castle.Core.Logging;
using System.Web;

namespace MimeLio
{
	public class AppInitialization:IInitialization
	{
		private EVMETOR.Core.ITypeFinder _typeFinder;

		public AppInitialization() {
			_typeFinder = new AppDomainTypeFinder();
		}

		public void Initialize() {
			RunStartupTask();
		}

		/// <summary>
		/// Executes startup tasks
		/// 在应用程序启动时，同步执行一些初始化工作
		/// </summary>
		private bool RunStartupTask() {
			var typeFinder = _typeFinder;
			var startupTaskTypes = typeFinder.FindClassesOfType<IStartupTask>(true);
			var tasks = new List<IStartupTask>();

			startupTaskTypes.ToList().ForEach(t =>
			{
				var task = Activator.CreateInstance(t) as IStartupTask;
				if (task != null) {
					tasks.Add(task);
				}
			});

			// OrderBy is stable, so tasks with equal Order keep their discovery order.
			tasks = tasks.OrderBy(t => t.Order).ToList();

			foreach (var item in tasks) {
				string.Format("正在执行初始化:{0}", item.Description);
				try {
					var result = CodeTimer.Time(item.Description, 1, () =>
					  {
						  item.Execute();
					  });

					Logger.Info(result.ToString());
				} catch (Exception ex) {
					Logger.Error("初始化应用失败:", ex);
					var exception = new ApplicationException(
						string.Format("应用程序初始化失败。{0}执行：{1} 时发生程序错误：{2}", Environment.NewLine, item.Description, ex.Message), ex);
					// Relies on HttpContext.Current being available when a task fails.
					HttpContext.Current.Application.Add("app_initialization_error", exception);
				}

			}
			return true;
		}
	}
}
