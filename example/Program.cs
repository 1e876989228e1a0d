/*
 * Reads a semicolon-separated table into a DataTable, runs ImportProzessFull.Ausführen on the
 * active project and prints the resulting plan. Every argument after the table path, except the
 * --nurText flag, is added to the resource sheet first, so the resources exist before the import
 * runs. The flag is passed on as the text-only switch. Afterwards the project start and one line
 * per task are written to the console.
 */
using Microsoft.Office.Interop.MSProject;
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;

namespace PlannerToProjectAddIn
{
    /// <summary>
    /// Does Microsoft Project's part: fills the resource sheet, reads the table, runs the import
    /// and prints the plan. Usage: PlannerImport.exe table.csv [resource ...] [--nurText]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Application app = new Application();
            foreach (string resourceName in args.Skip(1).Where(a => a != "--nurText"))
            {
                app.ActiveProject.Resources.Add(resourceName, Type.Missing);
            }

            // The flag counts wherever it appears among the arguments; args[0] must be the table
            // path, and with no arguments at all this indexing throws.
            new ImportProzessFull().Ausführen(app, app.ActiveProject, ReadTable(args[0]), args.Contains("--nurText"));

            Console.WriteLine("Project start: {0:yyyy-MM-dd}", app.ActiveProject.ProjectStart);
            foreach (Task task in app.ActiveProject.Tasks)
            {
                // Duration and Work are in minutes: Duration / 480 gives 8-hour days (960 gives
                // 2), and Work / 60 gives hours. Subtasks are indented two spaces per outline
                // level below 1.
                Console.WriteLine("{0} {1}{2} | Summary={3} Manual={4} Milestone={5} | {6:yyyy-MM-dd} - {7:yyyy-MM-dd} | {8}d | {9}h | EffortDriven={10} | {11} | {12} | {13} | {14} | {15} | {16} | {17}% | links: {18} | assignments: {19}",
                    task.ID, new string(' ', 2 * (task.OutlineLevel - 1)), task.Name, task.Summary, task.Manual, task.Milestone,
                    task.Start, task.Finish, task.Duration / 480d, task.Work / 60, task.EffortDriven,
                    task.Text1, task.Text2, task.Text3, task.Text4, task.Text5, task.Notes, task.PercentComplete,
                    string.Join(", ", task.TaskDependencies.Select(d => d.From.ID + " " + d.Type + " " + d.Lag)),
                    string.Join(", ", task.Assignments.Select(a => a.ResourceName + " " + a.Units)));
            }
        }

        /// <summary>
        /// Semicolon-separated, the first line names the columns. An empty cell is DBNull; Start
        /// and Finish are dates written yyyy-MM-dd, the other cells stay text.
        /// </summary>
        public static DataTable ReadTable(string path)
        {
            // The first line must hold the column names; an empty file makes lines[0] throw.
            string[] lines = File.ReadAllLines(path);
            DataTable table = new DataTable();
            foreach (string column in lines[0].Split(';'))
            {
                // Only columns named exactly Start or Finish, with matching case, get DateTime; a
                // repeated column name makes Columns.Add throw.
                table.Columns.Add(column, column == "Start" || column == "Finish" ? typeof(DateTime) : typeof(string));
            }

            // Lines that are empty or only whitespace are skipped, so a trailing blank line adds
            // no row.
            foreach (string line in lines.Skip(1).Where(l => l.Trim().Length > 0))
            {
                string[] cells = line.Split(';');
                DataRow row = table.NewRow();
                // Cells match columns by position: a short line leaves its last columns DBNull,
                // and a line with more cells than columns throws.
                for (int i = 0; i < cells.Length; i++)
                {
                    if (cells[i].Length == 0)
                    {
                        row[i] = DBNull.Value;
                    }
                    else if (table.Columns[i].DataType == typeof(DateTime))
                    {
                        // Any other form, such as a time part or dots, throws FormatException; the
                        // parsed date has midnight as its time.
                        row[i] = DateTime.ParseExact(cells[i], "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // Text is stored untrimmed, and a semicolon inside a cell always splits
                        // it.
                        row[i] = cells[i];
                    }
                }
                table.Rows.Add(row);
            }
            return table;
        }
    }
}
