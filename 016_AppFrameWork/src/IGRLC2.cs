using Brivatra.Core.FilesManager;

namespace AppFrameWork
{
}
