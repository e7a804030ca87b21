namespace msclr.interop
{
    /// <summary>
    /// Base of the nodes a marshal_context keeps in its cleanup list.
    /// </summary>
    internal abstract class context_node_base
    {
    }
}
