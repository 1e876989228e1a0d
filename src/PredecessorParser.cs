using System;
using System.Text.RegularExpressions;

namespace PlannerToProjectAddIn
{
    public static class PredecessorParser
    {
        // Task ID, then optionally the link type, then optionally a sign and a lag with its unit,
        // e.g. "3", "3FS", "2SS+1d", "4FF-2h", "5SF+30m", "2FS+1w".
        private static readonly Regex Pattern = new Regex(@"^\s*(\d+)\s*(FS|SS|FF|SF)?\s*(?:([+-])\s*(\d+)\s*([dhmw])?)?", RegexOptions.IgnoreCase);

        /// <summary>
        /// A lag with no unit is in days. A day has 8 working hours, a week 5 working days.
        /// </summary>
        public static PredecessorLink Parse(string predecessorData)
        {
            Match match = Pattern.Match(predecessorData);
            if (!match.Success)
            {
                return new PredecessorLink { LinkExists = false };
            }

            int minutesPerUnit;
            switch (match.Groups[5].Value.ToLowerInvariant())
            {
                case "w":
                    minutesPerUnit = 2400;
                    break;
                case "h":
                    minutesPerUnit = 60;
                    break;
                case "m":
                    minutesPerUnit = 1;
                    break;
                default:
                    minutesPerUnit = 480;
                    break;
            }

            return new PredecessorLink
            {
                LinkExists = true,
                TaskID = Convert.ToInt32(match.Groups[1].Value),
                Verknuepfungsart = match.Groups[2].Success ? match.Groups[2].Value.ToUpperInvariant() : "FS",
                DauerMinutes = match.Groups[4].Success ? Convert.ToInt32(match.Groups[4].Value) * minutesPerUnit : 0,
                LagVorzeichen = match.Groups[3].Success ? match.Groups[3].Value : "+"
            };
        }
    }
}
