namespace AppFrameWork
{
}
