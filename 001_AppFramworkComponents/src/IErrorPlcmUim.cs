namespace AppFramworkComponents
{
}
