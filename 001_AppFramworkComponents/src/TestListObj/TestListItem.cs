/*
 * Defines test lock levels and the test kinds CSharp, Python, Visual and Module.
 */
namespace AppFramworkComponents.TestListObj
{
    public enum LockState
    {
        SuperDeveloper,
        Developer,
        User
    }

    public enum TestType
    {
        CSharp,
        Python,
        Visual,
        Module,
    }
}
