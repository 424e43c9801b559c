using System.Linq;
using System.Security.Cryptography;


namespace Metrics
{
    /// <summary>
    /// This class will combine the merits of the settings programme and our 
    /// Optimised slit roll management programme by giving ther user the
    /// option to select slit rolls from the settings programme
    /// </summary>
    public class RollSettings
    {
        /// <summary>
        /// Text of the roll picked from the settings list; set through the public setter, so no
        /// value is enforced.
        /// </summary>
        public string RollSelection { get; set; }

        /// <summary>
        /// No range or unit is checked here; any double, including zero or negative, is kept.
        /// </summary>
        public double RollWidth { get; set; }

        public string MediumName { get; set; }
    }

   
}
