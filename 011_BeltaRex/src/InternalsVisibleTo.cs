using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("BeltaRex.Tests")]
