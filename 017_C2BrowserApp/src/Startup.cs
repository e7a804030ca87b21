/*
 * Configures the local web host. Services are set up for CORS, for MVC with enums written by name,
 * and for a Swagger document. The request pipeline then serves static files and a no-cache report
 * folder, applies CORS, routes to MVC and serves the Swagger UI. During Configure it also opens
 * the default browser on the host URL and empties the current report folder. In an offline launch
 * the browser step first moves the application data folder and the debug log to a temporary
 * location, which is why it runs before the report folder is cleared.
 */
using AppFrameWork;
using C2BrowserApp.Helpers;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Converters;
using Swashbuckle.AspNetCore.Swagger;
using Swashbuckle.AspNetCore.SwaggerGen;
using Swashbuckle.AspNetCore.SwaggerUI;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace C2BrowserApp
{
    /// <summary>
    /// Startup Class
    /// </summary>
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        /// <summary>
        /// Configuration Interface
        /// </summary> 
        public IConfiguration Configuration { get; }

        public void Configure(IApplicationBuilder app, IHostingEnvironment env, ILogger<Startup> logger)
        {
            ControllerHelper objCtlHelper = ControllerHelper.GetControllerHelper;
            bool isOffline = false;
            // Must run before ClearCurrentReportFolder: in offline mode it changes AppDataFolder,
            // and the report path is built from that folder.
            LaunchBrowser(env, isOffline);
            string Path = ClearCurrentReportFolder();
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                // HSTS headers are added only outside the Development environment.
                app.UseHsts();
            }

            // UseDefaultFiles rewrites a folder request to its default page, so it must come
            // before UseStaticFiles, which then serves that page from the web root.
            app.UseDefaultFiles();
            app.UseStaticFiles();
            // Serves the current report folder under /Report. The no-cache headers make the
            // browser fetch a regenerated report each time instead of reusing a stored copy.
            app.UseStaticFiles(new StaticFileOptions()
            {
                FileProvider = new PhysicalFileProvider(Path),
                RequestPath = new PathString("/Report"),
                OnPrepareResponse = (StaticFileResponseContext context) =>
                {
                    context.Context.Response.Headers.Add("Cache-Control", "no-cache, no-store");
                    context.Context.Response.Headers.Add("Expires", "-1");
                }
            });

            // Applies the policy registered in ConfigureServices, which admits only the host's own
            // localhost origin.
            app.UseCors("MyPolicy");

            app.UseMvc();

            // Enables the swagger UI
            app.UseSwagger();
            // This endpoint path must match the document name v0.1 registered in
            // ConfigureServices.
            app.UseSwaggerUI(c =>
            {
                c.SwaggerEndpoint("/swagger/v0.1/swagger.json", "C2 Web API V0.1");
                c.DocumentTitle = "C2WebAPI";
            });
        }

        /// <summary>
        /// This method checks the state of the application as at when called.
        /// </summary>
        /// <returns></returns>
        private bool CheckAppState()
        {
            //Log the state of application while rendering the app
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.HostDebug, $"{FWAppObj.FWHost.AppExecutionState}");
            // Logs the current execution state and always returns false.
            return false;
        }

        /// <summary>
        /// Clears the current Report folder.
        /// </summary>
        private string ClearCurrentReportFolder()
        {
            string currReportPath = "";
            try
            {
                // AppDataFolder is joined without a separator, so it is expected to end in a
                // backslash, as the offline folder set in LaunchBrowser does.
                currReportPath = FWAppObj.FWHost.AppDataFolder + "Report\\CurrentReport\\";
                if (Directory.Exists(currReportPath))
                {
                    DirectoryInfo currReportDir = new DirectoryInfo(currReportPath);
                    // Only files at the top level are deleted; subfolders and their contents
                    // remain.
                    foreach (FileInfo f in currReportDir.GetFiles()) f.Delete();
                }
                else
                {
                    Directory.CreateDirectory(currReportPath);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged only when the host object exists. The path built so far is
                // still returned for the static file setup.
                if (FWAppObj.FWHost != null)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.HostDebug, "StartUp : ClearCurrentReportFolder() - ", ex);
                }
            }
            return currReportPath;
        }

        /// <summary>
        /// This method configures the services for the application.
        /// </summary>
        /// <param name="services"></param>
        public void ConfigureServices(IServiceCollection services)
        {
            // The origin follows Program.portNumber, so on an offline launch the allowed origin
            // moves to port 5002 with the server.
            services.AddCors(o => o.AddPolicy("MyPolicy", builder =>
            {
                builder.WithOrigins($"http://localhost:{Program.portNumber}")
                       .AllowAnyMethod()
                       .AllowAnyHeader();
            }));

            services.AddMvc().SetCompatibilityVersion(CompatibilityVersion.Version_2_1);

            // The converter writes enum values by name rather than by number in JSON responses.
            services.AddMvc().AddJsonOptions(options =>
            {
                options.SerializerSettings.Converters.Add(new StringEnumConverter());
            });

            // Register the Swagger generator, defining one or more Swagger documents
            services.AddSwaggerGen(c =>
            {
                c.SwaggerDoc("v0.1", new Info
                {
                    Title = "C2 Web API",
                    Description = "EXV C2 Application Web API",
                    Version = "0.1",
                    Contact = new Contact
                    {
                        Email = "support@vendor.example",
                        Name = "Example Vendor",
                        Url = "https://vendor.example/usb-pd-c2/"
                    }
                });

                // The XML documentation files are expected in the application base folder; their
                // member comments become descriptions in the Swagger document.
                var xmlPath1 = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "C2BrowserApp.xml");
                var xmlPath2 = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppFrmWrk.xml");
                var xmlPath3 = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NorveVo.xml");
                c.IncludeXmlComments(xmlPath1);
                c.IncludeXmlComments(xmlPath2);
                c.IncludeXmlComments(xmlPath3);
                // Enums appear as strings in the schema, which matches the JSON converter above.
                c.DescribeAllEnumsAsStrings();
            });
        }

        /// <summary>
        /// Offline mode is recognised from port 5002, which Program sets only for an offline
        /// launch.
        /// </summary>
        private void LaunchBrowser(IHostingEnvironment env, bool isOffline)
        {
            try
            {
                if (Program.portNumber == 5002)
                {
                    // In offline mode the execution state, data folder and debug log path are all
                    // redirected beneath the temporary file path. The later folder work in
                    // Configure then uses that location.
                    FWAppObj.FWHost.AppExecutionState = BRIVATRAExecState.Offline;
                    // temporary storage of application
                    FWAppObj.FWHost.AppDataFolder = $"{FWAppObj.FWHost.TempFilePath}C2BrwApp-Offline\\";
                    if (!Directory.Exists(FWAppObj.FWHost.AppDataFolder))
                    {
                        Directory.CreateDirectory(FWAppObj.FWHost.AppDataFolder);
                    }
                    FWAppObj.FWHost.UpdateDebugLoggerPath($"{FWAppObj.FWHost.AppDataFolder}AppData\\");
                }
                // Launch the browser with the URL of the host machine
                System.Diagnostics.Process.Start("cmd", $"/C start http://localhost:{Program.portNumber}");
            }
            catch (Exception)
            {
                // Any failure, including one during the offline folder setup, is shown to the
                // user, and startup continues.
                FWAppObj.FWHost.ShowMessage("Unexpected Error while launching the browser");
            }
        }
    }
}
