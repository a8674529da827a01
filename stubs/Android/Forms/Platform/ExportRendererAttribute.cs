// Stands in for the ExportRendererAttribute that the Xamarin.Forms Android platform defines:
// [assembly: ExportRenderer(typeof(element), typeof(renderer))], which Forms.Init registers.
using System;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}
