using System;
using System.Collections;

namespace AccessUtils
{
    public class DayScheduleBlock
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Semana no formato do SetTZInfo da ZK: HHmmHHmm de domingo a sábado, 00000000 para um dia sem horário
        /// </summary>
        public string GetTZStringZK(Hashtable weekTimeZone)
        {
            string tzString = string.Empty;
            for (DayOfWeek day = DayOfWeek.Sunday; day <= DayOfWeek.Saturday; day++)
            {
                DayScheduleBlock block = weekTimeZone[day] as DayScheduleBlock;
                tzString += block == null ? "00000000" : block.StartTime.ToString("HHmm") + block.EndTime.ToString("HHmm");
            }
            return tzString;
        }
    }
}
