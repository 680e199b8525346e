/*
 * Picture size choices; None is the zero value and the default.
 */
namespace Assets.Scripts.Helpers
{
    public enum FacebookPictureType
    {
        None,
        Square,
        Small,
        Normal,
        Large
    }
}
