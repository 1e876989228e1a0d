namespace PlannerToProjectAddIn
{
    public class PredecessorLink
    {
        /// <summary>
        /// False when the text does not begin with a task ID; then no link is made.
        /// </summary>
        public bool LinkExists { get; set; }
        public int TaskID { get; set; }
        public string Verknuepfungsart { get; set; }  // FS, SS, FF or SF
        public int DauerMinutes { get; set; }  // size of the lag, never negative
        public string LagVorzeichen { get; set; }  // "+" or "-"
    }
}
