using System.Collections.Generic;

namespace CheckPoint.Models
{
    /// <summary>
    /// The gateway's answer to a manager's login
    /// </summary>
    public class DatosLogin
    {
        public string nombre { get; set; }
        public string id_user { get; set; }
        public string version { get; set; }
        public string card { get; set; }
        /* codes of the users allowed to clock in */
        public List<string> logo { get; set; }
        /// <summary>
        /// LoginPage looks for "manager", "geoAlways", "geoIfPossible" and "online"; without
        /// "manager" the sign-in is refused.
        /// </summary>
        public List<string> funciones { get; set; }
    }

    /// <summary>
    /// The gateway's answer to a badge login
    /// </summary>
    public class DatosLoginMarcaje
    {
        public string nombre { get; set; }
    }
}
