namespace C2BrowserApp
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Hosting;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.StaticFiles;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Logging;
    using Microsoft.Extensions.Primitives;

    using Newtonsoft.Json.Converters;

    using AppFrameWork;

    using C2BrowserApp.Helpers;

    /// <summary>
    /// Startup class
    /// </summary>
    public class Startup
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Startup"/> class.
        /// </summary>
        /// <param name="configuration">Configuration</param>
        public Startup(Microsoft.Extensions.Configuration.IConfiguration configuration)
        {
            Configuration = configuration;
        }

        /// <summary>
        /// Gets configuration
        /// </summary>
        public IConfiguration Configuration { get; }

        /// <summary>
        /// This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        /// </summary>
        /// <param name="app">app instance</param>
        /// <param name="env">env instance</param>
        /// <param name="logger">logger object</param>
        public void Configure(IApplicationBuilder app, IHostingEnvironment env, ILogger<Startup> logger)
        {
            ControllerHelper controllerHelper = ControllerHelper.GetControllerHelper;

            bool onlineMode = false;
            LaunchBrowser(env, onlineMode);
            /* Added this to clear CurrentReport Folder files before loading */
            string currentReportPath = ClearCurrentReportFolder();


            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                app.UseHsts();
            }

            // UseDefaultFiles method should always be before UseStaticFiles
            app.UseDefaultFiles();
            // UseDefaultFiles just above only rewrites "/" to a default file name, so it must come
            // before this call, which actually serves the file.
            app.UseStaticFiles();
            // The /Report path is computed after LaunchBrowser has set the data folder, so in
            // offline mode it points under the offline data folder.
            app.UseStaticFiles(new StaticFileOptions()
            {
                FileProvider = new Microsoft.Extensions.FileProviders.PhysicalFileProvider(Path.GetFullPath(currentReportPath)),
                RequestPath = new PathString("/Report"),
                OnPrepareResponse = (context) => {
                    // no-store stops the browser from showing an older report after the folder is
                    // cleared and refilled with the same file names.
                    context.Context.Response.Headers.Add("Cache-Control", "no-cache, no-store");
                    context.Context.Response.Headers.Add("Expires", "-1");
                }
            });
            // Static files are answered before this point, so only requests that reach MVC pass
            // through the CORS policy.
            app.UseCors("MyPolicy");



            app.UseMvc();
            app.UseSwagger();
            app.UseSwaggerUI(c =>
            {
                // The "v0.1" segment must match the document name registered in AddSwaggerGen.
                c.SwaggerEndpoint("/swagger/v0.1/swagger.json", "C2 Web API V0.1");
                c.DocumentTitle = "C2WebAPI";
            });
        }

        /// <summary>
        /// Checks the desktop application Run Mode Type
        /// </summary>
        private bool CheckAppState()
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GlobalLog, $"{FWAppObj.FWHost.AppExecutionState.DeclaredName()}");
            // Always returns false after logging the execution state.
            return false;
        }

        /// <summary>
        /// Clear CurrentReport Folder files
        /// </summary>
        /// <returns>Folder Path</returns>
        private string ClearCurrentReportFolder()
        {
            // Returned as "" if an exception occurs before the path is built.
            string strCurReportFolPath = "";
            try
            {
                strCurReportFolPath = (FWAppObj.FWHost.AppDataFolder + "Report\\CurrentReport\\");
                if (Directory.Exists(strCurReportFolPath))
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(strCurReportFolPath);
                    // Only top-level files are deleted. Subfolders are left as they are.
                    foreach (FileInfo file in directoryInfo.GetFiles())
                        file.Delete();
                }
                else
                {
                    Directory.CreateDirectory(strCurReportFolPath);
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and swallowed, and startup continues with whatever path was
                // built.
                if (FWAppObj.FWHost != null)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GlobalLog, MethodBase.GetCurrentMethod().Name, ex);
                }
            }
            return strCurReportFolPath;
        }

        /// <summary>
        /// This method gets called by the runtime. Use this method to add services to the container.
        /// </summary>
        /// <param name="services">IServiceCollection instance</param>
        public void ConfigureServices(IServiceCollection services)
        {
            #region CORS

            // Make sure you call this previous to AddMvc
            services.AddCors(o => o.AddPolicy("MyPolicy", builder =>
            {
                // The origin is fixed when services are configured, so portNumber must already
                // hold its final value, including 5002 in offline mode.
                builder.WithOrigins($"http://localhost:{Program.portNumber}")
                       .AllowAnyMethod()
                       .AllowAnyHeader();
            }));
            #endregion

            services.AddMvc().SetCompatibilityVersion(CompatibilityVersion.Version_2_1);

            // Add framework services.
            services.AddMvc()
                .AddJsonOptions(options =>
                {
                    // Enums travel as their names in JSON. DescribeAllEnumsAsStrings keeps the
                    // Swagger description consistent with this. A value with several names is
                    // written under its declared name.
                    options.SerializerSettings.Converters.Add(new DeclaredNameEnumConverter());
                    options.SerializerSettings.ContractResolver = new DeclaredNameContractResolver();
                });

            #region Swagger

            services.AddSwaggerGen(c =>
            {
                // "v0.1" is the document name that the SwaggerEndpoint path in Configure refers
                // to.
                c.SwaggerDoc("v0.1", new Microsoft.OpenApi.Models.OpenApiInfo
                {
                    Title = "C2 Web API",
                    Description = "BRIVATRA C2 Application Web API",
                    Version = "0.1",
                    Contact = new Microsoft.OpenApi.Models.OpenApiContact
                    {
                        Email = FWAppObj.FWHost.SupportEmailID ?? "",
                        Name = "Example Test Labs",
                        Url = new Uri("https://testlabs.example/usb-pd-c2/")
                    }
                });

                // Both XML documentation files are looked up in the application base directory.
                var xmlPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppFrmWrk.xml");
                var xmlPath2 = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NorveVo.xml");
                c.IncludeXmlComments(xmlPath);
                c.IncludeXmlComments(xmlPath2);

                c.DescribeAllEnumsAsStrings();
            });

            #endregion
        }

        private void LaunchBrowser(IHostingEnvironment env, bool isOffline)
        {
            try
            {
                // Port 5002 is the only offline signal here. It is set in
                // Program.CheckActiveProcess.
                if (Program.portNumber == 5002)
                {
                    FWAppObj.FWHost.AppExecutionState = BRIVATRAExecState.Offline;
                    // Offline data goes under TempFilePath, and the debug log follows it into an
                    // AppData subfolder.
                    FWAppObj.FWHost.AppDataFolder = FWAppObj.FWHost.TempFilePath + "C2BrwApp-Offline\\";

                    if (!Directory.Exists(FWAppObj.FWHost.AppDataFolder))
                    {
                        Directory.CreateDirectory(FWAppObj.FWHost.AppDataFolder);
                    }

                    FWAppObj.FWHost.UpdateDebugLoggerPath(FWAppObj.FWHost.AppDataFolder + "AppData\\");
                }

                // Running "start" through cmd opens the URL in the default browser.
                Process.Start("cmd", $"/C start http://localhost:{Program.portNumber}");
            }
            catch (Exception)
            {
                // Any failure, including one in the offline folder setup, ends in this single
                // message.
                FWAppObj.FWHost.ShowMessage("Unexpected Error while launching the browser", null);
            }
        }
    }

    /// <summary>
    /// Writes an enum under the name declared first for its value (ToString may give any name of a
    /// value that has several); reads any of its names as StringEnumConverter does.
    /// </summary>
    public class DeclaredNameEnumConverter : StringEnumConverter
    {
        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            FieldInfo field = value is Enum ? value.GetType().GetField(((Enum)value).DeclaredName()) : null;
            if (field != null && !field.IsDefined(typeof(System.Runtime.Serialization.EnumMemberAttribute), false))
                writer.WriteValue(field.Name);
            else
                base.WriteJson(writer, value, serializer);
        }
    }

    /// <summary>
    /// The camel-case member names MVC writes by default; an enum dictionary key is written under
    /// its declared name too (converters do not see keys).
    /// </summary>
    public class DeclaredNameContractResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
    {
        public DeclaredNameContractResolver() { NamingStrategy = new Newtonsoft.Json.Serialization.CamelCaseNamingStrategy(); }

        protected override Newtonsoft.Json.Serialization.JsonDictionaryContract CreateDictionaryContract(Type objectType)
        {
            Newtonsoft.Json.Serialization.JsonDictionaryContract contract = base.CreateDictionaryContract(objectType);
            Type key = contract.DictionaryKeyType;
            if (key != null && key.IsEnum)
                contract.DictionaryKeyResolver = name => ((Enum)Enum.Parse(key, name)).DeclaredName();
            return contract;
        }
    }
}
