using Brivatra.Core.Connections;
using Brivatra.Core.FilesManager;

namespace AppFrameWork
{
}
