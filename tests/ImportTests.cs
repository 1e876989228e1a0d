/*
 * Runs the full import on example/sample.csv with resources Anna and Ben, which get IDs 1 and 2,
 * and checks the tasks it builds. An optional callback edits the table after it is read, so a test
 * can feed changed or bad values. The tests cover a full import, a text-only import that stores
 * names instead of assignments, and values the import skips.
 */
using Microsoft.Office.Interop.MSProject;
using PlannerToProjectAddIn;
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

public class ImportTests
{
    // The example's sample table: 1 summary of 2 and 3, 4 a milestone, 5 one resource, 6 no dates.
    private static Project Import(bool nurText, Action<DataTable> change = null)
    {
        Application app = new Application();
        app.ActiveProject.Resources.Add("Anna", Type.Missing);
        app.ActiveProject.Resources.Add("Ben", Type.Missing);
        // The path climbs four folders from the test output directory to the repository root, so
        // it depends on how deeply the build output is nested.
        DataTable table = Program.ReadTable(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../example/sample.csv"));
        // The edit runs after reading and before the import, so it acts exactly like a changed
        // file.
        change?.Invoke(table);
        new ImportProzessFull().Ausführen(app, app.ActiveProject, table, nurText);
        return app.ActiveProject;
    }

    [Fact]
    public void FullImportBuildsThePlan()
    {
        Project project = Import(false);
        Tasks tasks = project.Tasks;

        Assert.Equal(new DateTime(2026, 3, 2), project.ProjectStart);
        Assert.Equal(6, tasks.Count());
        Assert.True(tasks[1].Summary);
        Assert.Equal(2, tasks[2].OutlineLevel);
        Assert.False(tasks[2].Summary);
        Assert.False(tasks[2].Manual);
        Assert.True(tasks[6].Manual);
        Assert.Equal(new[] { "Planung", "Sprint 1", "Hoch", "Analyse", "Mit dem Fachbereich abstimmen" }, new[] { tasks[2].Text1, tasks[2].Text2, tasks[2].Text3, tasks[2].Text4, tasks[2].Notes });
        Assert.True(tasks[4].Milestone);
        Assert.Equal(0d, tasks[4].Duration);

        // Work is stored in minutes, so 24 hours is 1440.
        Assert.Equal(24 * 60d, tasks[3].Work);
        Assert.Equal(PjTaskFixedType.pjFixedDuration, tasks[3].Type);
        Assert.True(tasks[3].EffortDriven);

        TaskDependency link = Assert.Single(tasks[3].TaskDependencies);
        // Lags are in minutes: 480 is one 8-hour day after, and -120 is two hours before.
        Assert.Equal(Tuple.Create(2, PjTaskLinkType.pjFinishToStart, 480), Tuple.Create(link.From.ID, link.Type, link.Lag));
        link = Assert.Single(tasks[4].TaskDependencies);
        Assert.Equal(Tuple.Create(3, PjTaskLinkType.pjStartToStart, -120), Tuple.Create(link.From.ID, link.Type, link.Lag));

        // 16 h over 2 days of 8 h is one full unit, split between two resources.
        Assert.Equal(new[] { "Anna 0.5", "Ben 0.5" }, tasks[2].Assignments.Select(a => a.ResourceName + " " + a.Units.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        Assert.Equal(16 * 60d, tasks[2].Work);
        Assert.False(tasks[2].EffortDriven);
        Assert.Equal(50, tasks[2].PercentComplete);
        Assert.Null(tasks[2].Text5);
    }

    [Fact]
    public void TextOnlyImportStoresResourceNames()
    {
        Project project = Import(true);

        Assert.Equal("Anna, Ben", project.Tasks[2].Text5);
        Assert.Empty(project.Tasks.SelectMany(t => t.Assignments));
    }

    [Fact]
    public void UnknownResourcesBadWorkBadPercentAndMissingPredecessorsAreSkipped()
    {
        // The error message box for the bad Work value is closed as soon as it shows.
        var closer = new System.Windows.Forms.Timer { Interval = 100, Enabled = true };
        // A Windows Forms timer ticks only while a message loop runs, which the modal message box
        // provides. Every tick closes every form that is open.
        closer.Tick += (sender, e) => System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList().ForEach(f => f.Close());
        Project project = Import(false, table =>
        {
            // Row indexes are zero-based, so Rows[2] and Rows[4] feed tasks 3 and 5, which are
            // checked below.
            table.Rows[2]["Work"] = "viel";
            table.Rows[4]["ResourceName"] = "Ben, Zoe";
            table.Rows[4]["PercentComplete"] = "150";
            // The plan has only six tasks, so a predecessor with ID 9 points at no task.
            table.Rows[4]["Predecessors"] = "9";
        });
        Task task = project.Tasks[5];

        Assert.Equal("Ben", Assert.Single(task.Assignments).ResourceName);
        // 150 lies outside a percentage, so the import leaves the value at its default of 0.
        Assert.Equal(0, task.PercentComplete);
        Assert.Empty(task.TaskDependencies);
        Assert.Equal(0d, project.Tasks[3].Work);
    }
}
