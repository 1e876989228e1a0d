/*
 * Builds Microsoft Project tasks from the rows of a DataTable in two passes over the same rows.
 * The first pass appends one task per row in row order and copies outline level, custom text
 * fields, notes, dates, milestone state and work onto it, while new tasks are created manually
 * scheduled. Between the passes, the project start moves to the earliest imported Start, and every
 * ordinary auto-scheduled task in the project becomes fixed-duration and effort-driven. The second
 * pass finds each task again through the row's "ID" value, so that value has to match the index
 * the task received in the first pass. It then adds predecessor links, resources or resource
 * names, and percent complete.
 */
using Microsoft.Office.Interop.MSProject;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace PlannerToProjectAddIn
{
    public class ImportProzessFull
    {
        /// <summary>
        /// importTable must have every column read below; indexing a missing column name throws
        /// ArgumentException. When nurText is true no resources are assigned and the names only go
        /// into Text5.
        /// </summary>
        public void Ausführen(Microsoft.Office.Interop.MSProject.Application app, Microsoft.Office.Interop.MSProject.Project project, DataTable importTable, bool nurText)
        {
            // Tasks are created manually scheduled while rows are added; each row then sets Manual
            // itself, and the flag is switched back off once all rows are in.
            project.NewTasksCreatedAsManual = true;

            foreach (DataRow row in importTable.Rows)
            {
                // The task is appended to the end of the active project's task list. This is the
                // position the second pass reaches through Tasks[ID].
                Microsoft.Office.Interop.MSProject.Task task = app.ActiveProject.Tasks.Add(row["Name"].ToString(), Type.Missing);
                // Convert.ToInt32 throws on a non-integer value such as "1.2". Nothing here
                // catches it, so the whole import stops.
                task.OutlineLevel = (short)Convert.ToInt32(row["Outline number"]);

                // Check if Start or Finish is null
                if (row["Start"] == DBNull.Value || row["Finish"] == DBNull.Value)
                {
                    // Because these tasks stay Manual, the fixed-duration loop after the first
                    // pass skips them.
                    task.Manual = true;  // Set Manual to true if Start or Finish is null
                }
                else
                {
                    // Both dates are present, so the task is auto-scheduled; Estimated = false
                    // clears the estimated-duration mark.
                    task.Manual = false;
                    task.Estimated = false;
                }

                // Bucket assignment
                if (row["Bucket"] != DBNull.Value)
                {
                    string bucket = row["Bucket"].ToString().Trim();
                    // Blank or whitespace-only values leave Text1 untouched; Sprint (Text2) and
                    // Notes follow the same rule.
                    if (!string.IsNullOrEmpty(bucket))
                    {
                        task.Text1 = bucket;
                    }
                }

                if (row["Sprint"] != DBNull.Value)
                {
                    string sprint = row["Sprint"].ToString().Trim();
                    if (!string.IsNullOrEmpty(sprint))
                    {
                        task.Text2 = sprint;
                    }
                }

                // Unlike Bucket and Sprint, Priority is written even when it trims to an empty
                // string; Labels (Text4) behaves the same way.
                if (row["Priority"] != DBNull.Value)
                {
                    string priority = row["Priority"].ToString().Trim();
                    task.Text3 = priority;
                }

                // Notes assignent
                if (row["Notes"] != DBNull.Value)
                {
                    string notes = row["Notes"].ToString().Trim();
                    if (!string.IsNullOrEmpty(notes))
                    {
                        task.Notes = notes;
                    }
                }

                // Labels assignent
                if (row["Labels"] != DBNull.Value)
                {
                    string labels = row["Labels"].ToString().Trim();
                    task.Text4 = labels;
                }

                // With both dates set, equal values make a zero-duration milestone. The comparison
                // includes time of day, so 09:00 and 17:00 on one day stay a normal task.
                if (row["Start"] != DBNull.Value && row["Finish"] != DBNull.Value)
                {
                    DateTime start = (DateTime)row["Start"];
                    DateTime finish = (DateTime)row["Finish"];

                    task.Start = start;
                    task.Finish = finish;

                    // Check if Start and Finish are the same
                    if (start == finish)
                    {
                        task.Milestone = true;  // Set the task as a milestone
                        task.Duration = "0d";   // Set the duration to zero days
                    }
                }
                else
                {
                    // Only set Start or Finish if they are not null
                    if (row["Start"] != DBNull.Value)
                    {
                        // A lone Start or Finish is written to the still-manual task, and the
                        // other date is left as Project sets it.
                        task.Start = (DateTime)row["Start"];
                    }

                    if (row["Finish"] != DBNull.Value)
                    {
                        task.Finish = (DateTime)row["Finish"];
                    }
                }

                // assignment of Work
                if (row["Work"] != DBNull.Value)
                {
                    try
                    {
                        double workHours = Convert.ToDouble(row["Work"]);
                        // Hours become minutes, and the cast truncates: 1.5 h gives 90 minutes,
                        // while 0.01 h gives 0.6 and so 0.
                        int workMinutes = (int)(workHours * 60);  // Convert hours to minutes
                        task.Work = workMinutes;
                    }
                    catch (FormatException)
                    {
                        // After the message the loop goes on with the next row, so the task keeps
                        // no work value from this column.
                        System.Windows.Forms.MessageBox.Show("Ungültiges Format im Feld 'Work'. Bitte einen gültigen Dezimalwert in Stunden eingeben.", "Fehler bei der Eingabe", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                }
            }

            // Tasks added later in the session are auto-scheduled again.
            project.NewTasksCreatedAsManual = false;

            // Find the earliest start date among all imported tasks
            var startDates = from r in importTable.AsEnumerable()
                             where r["Start"] != DBNull.Value
                             select (DateTime)r["Start"];

            // Min() throws on an empty sequence, hence the Any() check. The deferred query is
            // evaluated once for each of the two calls.
            if (startDates.Any())
            {
                DateTime earliestStart = startDates.Min();
                // set Project Start time
                app.ActiveProject.ProjectStart = earliestStart;
            }

            // 1. round: complete planning of FD w/o resources
            foreach (Microsoft.Office.Interop.MSProject.Task task in project.Tasks)
            {
                // This loop walks every task in the project, not only the imported ones. Null
                // entries are blank rows, and ID 0 is the project summary task.
                if (task != null && task.ID != 0 && !task.Summary && !task.Manual && !task.Milestone)
                {
                    task.Type = PjTaskFixedType.pjFixedDuration;
                    task.EffortDriven = true;
                }
            }


            // 2. round: dependenys, work with resources
            foreach (DataRow row in importTable.Rows)
            {
                // The row's ID is taken as the task index, as described for the task creation in
                // the first pass.
                int taskID = Convert.ToInt32(row["ID"]);
                Microsoft.Office.Interop.MSProject.Task task = app.ActiveProject.Tasks[taskID];

                // Summary tasks get no links, resources or percent complete.
                if (task != null && task.ID != 0 && !task.Summary)
                {
                    // Predecessor Link
                    if (row["Predecessors"] != DBNull.Value)
                    {
                        string predecessorData = row["Predecessors"].ToString().Trim();
                        if (!string.IsNullOrEmpty(predecessorData))
                        {
                            // Any exception from parsing, the task lookup or the link itself is
                            // swallowed, so a bad predecessor entry only loses that link.
                            try
                            {
                                // Parse the predecessor data
                                PredecessorLink link = PredecessorParser.Parse(predecessorData);

                                // Check if a predecessor is specified
                                if (link.LinkExists)
                                {
                                    // Get the referenced task by its ID
                                    Microsoft.Office.Interop.MSProject.Task predecessorTask = app.ActiveProject.Tasks[link.TaskID];

                                    // Create a new task dependency
                                    TaskDependency dependency = task.TaskDependencies.Add(predecessorTask, Microsoft.Office.Interop.MSProject.PjTaskLinkType.pjFinishToStart, Type.Missing);

                                    // Set the link type
                                    switch (link.Verknuepfungsart)
                                    {
                                        // The link is created as finish-to-start and then switched
                                        // by its code; an unknown code keeps finish-to-start.
                                        case "FS":
                                            dependency.Type = Microsoft.Office.Interop.MSProject.PjTaskLinkType.pjFinishToStart;
                                            break;
                                        case "SS":
                                            dependency.Type = Microsoft.Office.Interop.MSProject.PjTaskLinkType.pjStartToStart;
                                            break;
                                        case "FF":
                                            dependency.Type = Microsoft.Office.Interop.MSProject.PjTaskLinkType.pjFinishToFinish;
                                            break;
                                        case "SF":
                                            dependency.Type = Microsoft.Office.Interop.MSProject.PjTaskLinkType.pjStartToFinish;
                                            break;
                                        default:
                                            dependency.Type = Microsoft.Office.Interop.MSProject.PjTaskLinkType.pjFinishToStart; // Default type
                                            break;
                                    }

                                    // Set the lag or lead time
                                    int lagMinutes = link.DauerMinutes;
                                    // The parsed duration is in minutes and the sign comes
                                    // separately: "-" with 120 gives a lag of -120, that is a
                                    // two-hour lead.
                                    if (link.LagVorzeichen == "-")
                                    {
                                        lagMinutes *= -1; // Negative lag (Lead time)
                                    }
                                    dependency.Lag = lagMinutes;
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }

                    if (!nurText)
                    {
                        // Work and resources assignment
                        // An invalid Work value was reported in the first pass and counts as no work here.
                        double workTotal = 0;
                        // workTotal is in minutes, for example 8 h gives 480.
                        try { workTotal = (row["Work"] != DBNull.Value ? Convert.ToDouble(row["Work"]) : 0) * 60; } catch (FormatException) { }
                        // Duration is in minutes; dividing by 480 counts 8-hour days, so 960
                        // minutes gives 2.
                        double taskDuration = task.Duration / 480d;

                        // Milestones, which have zero duration, and rows without work or resources
                        // get no assignments.
                        if (workTotal > 0 && taskDuration > 0 && row["ResourceName"] != DBNull.Value)
                        {
                            // Names are comma-separated, trimmed and empty entries dropped: "A,
                            // ,B" gives A and B.
                            var resources = row["ResourceName"].ToString().Trim().Split(',').Select(r => r.Trim()).Where(r => !string.IsNullOrEmpty(r)).ToList();

                            if (resources.Count > 0)
                            {
                                try
                                {
                                    // With a fixed duration and without effort-driven, added
                                    // assignments leave the duration alone. If this throws,
                                    // continue skips the rest of the row, percent complete
                                    // included.
                                    task.Type = PjTaskFixedType.pjFixedDuration;
                                    task.EffortDriven = false;
                                }
                                catch (Exception)
                                {
                                    continue;
                                }
                                // calculate share of work for each resource
                                double unitsPerResource = (workTotal / taskDuration) / resources.Count / 480;
                                List<Microsoft.Office.Interop.MSProject.Assignment> assignments = new List<Microsoft.Office.Interop.MSProject.Assignment>();
                                foreach (var resName in resources)
                                {
                                    // Matching is by exact, case-sensitive name, taking the first
                                    // hit; unknown names are skipped without notice.
                                    Microsoft.Office.Interop.MSProject.Resource res = app.ActiveProject.Resources.Cast<Microsoft.Office.Interop.MSProject.Resource>().FirstOrDefault(r => r != null && r.Name == resName);

                                    if (res != null)
                                    {
                                        try
                                        {
                                            // Units is left out here and set below, once all
                                            // assignments exist.
                                            Microsoft.Office.Interop.MSProject.Assignment assignment = task.Assignments.Add(task.ID, res.ID, Type.Missing);
                                            assignments.Add(assignment);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                                // Allocate work to each resource
                                foreach (Microsoft.Office.Interop.MSProject.Assignment assignment in assignments)
                                {
                                    try
                                    {
                                        assignment.Units = unitsPerResource;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                // Total work in minutes is set after the units; a failure leaves
                                // whatever Project computed.
                                try { task.Work = workTotal; } catch (Exception) { }
                            }
                        }
                    }

                    else
                    {
                        // only assign the resource names without work and time
                        if (row["ResourceName"] != DBNull.Value)
                        {
                            string resourceNames = row["ResourceName"].ToString().Trim();
                            // The untrimmed comma list is stored as one text, with no lookup of
                            // resources.
                            task.Text5 = resourceNames;
                        }
                    }


                    // Percent-Completed
                    try
                    {
                        if (row["PercentComplete"] != DBNull.Value)
                        {
                            int percentComplete = Convert.ToInt32(row["PercentComplete"]);
                            // Values outside 0–100 are ignored. Conversion errors fall into the
                            // empty catch below, and the task keeps its current value.
                            if (percentComplete >= 0 && percentComplete <= 100)
                            {
                                task.PercentComplete = percentComplete;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
