/*
 * A clock-in mark, whose static methods queue marks as JSON under one Preferences key: Insert
 * appends, Get returns them oldest first or an empty list when none, and Clear empties the queue
 * in one write.
 */
using System.Collections.Generic;

namespace CheckPoint.Models
{
    public class Mark
    {
        #region Properties

        public string hora { get; set; }
        public Dictionary<string, string> inputs { get; set; }
        public string geo { get; set; }
        public string sentido { get; set; }
        public bool offline { get; set; }

        #endregion

        #region Static Methods

        /* the offline marks, in the order of their logins */
        public static void Insert(Mark mark) => Storage.Add("marks", mark);

        public static List<Mark> Get() => Storage.LoadList<Mark>("marks");

        public static void Clear() => Storage.Save("marks", null);

        #endregion
    }
}
