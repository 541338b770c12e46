/*
 * Image load outcomes: Ok is 0, so an unset code reads as success.
 */
namespace ZenteRix.Graphics.Api
{
    public enum ImageLoadErrorCode
    {
        Ok,
        FileNotFound,
        Unknown
    }
}
