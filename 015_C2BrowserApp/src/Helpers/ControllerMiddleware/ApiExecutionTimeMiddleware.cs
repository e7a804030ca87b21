/*
 * Times each HTTP request as it passes through the pipeline, and can build a "controller/action"
 * label for the request from its route data. The constructor stores the next delegate, and Invoke
 * wraps the call to it with a stopwatch.
 */
using AppFrameWork;
using C2BrowserApp.Helpers.Controller_Self_Test;
using SelvaDex;
using BeltaRex;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace C2BrowserApp.Helpers.ControllerMiddleware
{
    public class ApiExecutionTimeMiddleware
    {
        private readonly RequestDelegate _requestDelegate;

        /// <summary>
        /// ASP.NET Core supplies the next delegate in the pipeline when it builds this middleware,
        /// and Invoke passes each request on to it.
        /// </summary>
        public ApiExecutionTimeMiddleware(RequestDelegate requestDelegate)
        {
            _requestDelegate = requestDelegate;
        }
        public async Task Invoke(HttpContext context)
        {
            // The stopwatch starts before the rest of the pipeline is awaited, so the elapsed time
            // covers all downstream middleware and the controller action.
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            await _requestDelegate(context);
            var execTime = stopWatch.ElapsedMilliseconds;
        }

        private string GetApiInfo(HttpContext httpContext)
        {
            string _apiInfo = string.Empty;
            try
            {
                // gets route data
                var routeData = httpContext.GetRouteData();

                // grab the controller name from the route data
                string controller = routeData?.Values["controller"] as string;

                // grab the action name from the route data
                string action = routeData?.Values["action"] as string;

                // Example: route values controller "Tester" and action "Status" give
                // "Tester/Status". With no route data, both parts are null and the result is "/".
                _apiInfo = $"{controller}/{action}";
            }
            catch (Exception ex)
            {
                // On any exception the error is logged and the method returns an empty string.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Simple, MethodBase.GetCurrentMethod().Name + ex);
            }
            return _apiInfo;

        }
    }
}
