/*
 * Builds empty DataTable schemas for user records, fingerprint templates, attendance log entries
 * and template strings; each call returns a new table with columns but no rows, so callers fill it
 * without sharing state.
 */
using System;
using System.Data;

namespace AccessUtils
{
    public static class AccessUtils
    {
        /// <summary>
        /// The fingers, faces and palms columns are typed DataTable, so each user row can carry its
        /// own nested table of biometric entries.
        /// </summary>
        public static DataTable GenerateUserInformationTable()
        {
            DataTable dtUserInformation = new DataTable();
            dtUserInformation.Columns.Add("enrollNumber", typeof(string));
            dtUserInformation.Columns.Add("name", typeof(string));
            dtUserInformation.Columns.Add("password", typeof(string));
            dtUserInformation.Columns.Add("privilege", typeof(int));
            dtUserInformation.Columns.Add("enabled", typeof(bool));
            dtUserInformation.Columns.Add("cardNumber", typeof(string));
            dtUserInformation.Columns.Add("fingers", typeof(DataTable));
            dtUserInformation.Columns.Add("hasAccess", typeof(bool));
            dtUserInformation.Columns.Add("group", typeof(int));
            dtUserInformation.Columns.Add("faces", typeof(DataTable));
            dtUserInformation.Columns.Add("palms", typeof(DataTable));
            return dtUserInformation;
        }

        /// <summary>
        /// One row per template: fingerId, the template text and its length.
        /// </summary>
        public static DataTable GenerateFingerTable()
        {
            DataTable dtFinger = new DataTable();
            dtFinger.Columns.Add("fingerId", typeof(int));
            dtFinger.Columns.Add("tmpData", typeof(string));
            dtFinger.Columns.Add("tmpLength", typeof(int));
            return dtFinger;
        }

        /// <summary>
        /// dateTime is typed DateTime, so a row must hold a DateTime value there rather than text.
        /// </summary>
        public static DataTable GenerateGeneralLogTable()
        {
            DataTable dtGeneralLog = new DataTable();
            dtGeneralLog.Columns.Add("enrollNumber", typeof(string));
            dtGeneralLog.Columns.Add("machineNumber", typeof(int));
            dtGeneralLog.Columns.Add("verifyMode", typeof(int));
            dtGeneralLog.Columns.Add("inOutMode", typeof(int));
            dtGeneralLog.Columns.Add("dateTime", typeof(DateTime));
            dtGeneralLog.Columns.Add("cardNumber", typeof(string));
            dtGeneralLog.Columns.Add("doorNumber", typeof(int));
            return dtGeneralLog;
        }

        /// <summary>
        /// Shares tmpLength and tmpData with the finger table, but in the opposite order and with
        /// privilege in place of fingerId, so code reading these columns by position must know
        /// which table it holds.
        /// </summary>
        public static DataTable GenerateFingerStrTable()
        {
            DataTable dtFingerStr = new DataTable();
            dtFingerStr.Columns.Add("tmpLength", typeof(int));
            dtFingerStr.Columns.Add("tmpData", typeof(string));
            dtFingerStr.Columns.Add("privilege", typeof(int));
            return dtFingerStr;
        }
    }
}
