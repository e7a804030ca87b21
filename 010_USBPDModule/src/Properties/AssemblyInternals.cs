// The module's tests run the family factories and test cases, most of which are internal.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("USBPDModule.Tests")]
