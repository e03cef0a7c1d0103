/*
 * Lists the three visual styles a sign-in button can take: black, white, and white with an
 * outline.
 */
namespace MileTro.Controls
{
    public enum AppleSignInButtonStyle
    {
        Black,
        White,
        WhiteOutline
        
    }
}
