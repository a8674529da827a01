// Stands in for the Android.Views and Android.Widget namespaces, which the Forms platform
// stand-in (stubs/Android/Forms) brings and DependencyRegistrar names; compiled only while that
// stand-in does not exist yet.
namespace Android.Views
{
    internal static class FormsPending
    {
    }
}

namespace Android.Widget
{
    internal static class FormsPending
    {
    }
}
