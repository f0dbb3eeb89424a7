/*
 * Property-change names that ask a view model to add or remove a drag placeholder.
 */
namespace WpfMvvmCore.Interaction
{
    public struct DummyInteraction
    {
        public static string RemoveDummy = "RemoveDummy";

        public static string AddDummy = "AddDummy";
    }
}
