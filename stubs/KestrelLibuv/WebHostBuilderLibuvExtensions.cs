// Stands in for Microsoft.AspNetCore.Server.Kestrel.Transport.Libuv (served only at 2.0.1): UseLibuv hands on to Kestrel's sockets transport.
namespace Microsoft.AspNetCore.Hosting
{
    public static class WebHostBuilderLibuvExtensions
    {
        public static IWebHostBuilder UseLibuv(this IWebHostBuilder hostBuilder)
        {
            return hostBuilder.UseSockets();
        }
    }
}
