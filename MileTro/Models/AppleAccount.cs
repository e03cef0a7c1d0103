/*
 * The account that sign-in with Apple hands back.
 */
namespace MileTro.Models
{
    public class AppleAccount
    {
        public string UserId { get; set; }

        public string Email { get; set; }

        public string Name { get; set; }
    }
}
