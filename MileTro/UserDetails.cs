/*
 * Holds a signed-in user's profile and token pair; IsAuthenticated is true only when Token
 * contains non-whitespace text.
 */
namespace MileTro
{
    public class UserDetails
    {
        public string TwitterId { get; set; }
        public string Name { get; set; }
        public string ScreenName { get; set; }
        public string Token { get; set; }
        public string TokenSecret { get; set; }
        public string ProfilePicture { get; set; }

        // Properties
        public bool IsAuthenticated => !string.IsNullOrWhiteSpace(Token);
    }
}
