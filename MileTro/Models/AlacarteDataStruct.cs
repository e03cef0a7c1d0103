/*
 * One a-la-carte purchase request: who buys (Email, Name), the plan name and the title bought.
 */
namespace MileTro.Models
{
    public class AlacarteDataStruct
    {
        public string Email { get; set; }

        public string Name { get; set; }

        public string SubsName { get; set; }

        public string MuviID { get; set; }

        public string MuviName { get; set; }
    }
}
