using System;
using System.Data;

namespace org.renlarex.utility
{
    /// <summary>
    /// look-ups in NHDPlus network tables
    /// </summary>
    public static class NHDPlus
    {
        /// <summary>
        /// the reach index ("reach,segment") of the row with that COMID; empty when none
        /// </summary>
        public static String GetUseCaseReachIndexFromCOMID(DataTable reaches, String comidField, String reachIndexField, String comid)
        {
            foreach (DataRow row in reaches.Rows)
            {
                if (Convert.ToString(row[comidField]) == comid)
                {
                    return Convert.ToString(row[reachIndexField]);
                }
            }
            return String.Empty;
        }
    }
}
