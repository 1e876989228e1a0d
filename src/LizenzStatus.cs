/*
 * Defines three license states as a plain enum.
 */
namespace PlannerToProjectAddIn
{
    public enum LizenzStatus
    {
        /// <summary>
        /// Value zero, so uninitialized fields default to this.
        /// </summary>
        Demo,
        Aktiv,  // Volle Lizenz
        Abgelaufen
    }
}
