using System.Collections.Generic;

namespace CheckPoint.Models
{
    /// <summary>
    /// The authorized user codes, kept for the offline sign-in
    /// </summary>
    public class LogoClass
    {
        public static void Insert(DatosLogin datos) => Storage.Save("logo", datos.logo);

        /// <summary>
        /// Null until a manager has signed in online once.
        /// </summary>
        public static List<string> GetList() => Storage.Load<List<string>>("logo");
    }
}
