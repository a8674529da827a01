// Stand-in for Rg.Plugins.Popup's MoveAnimationOptions: where a popup enters from and leaves to.
namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom
    }
}
