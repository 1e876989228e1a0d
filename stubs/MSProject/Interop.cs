// Stand-in for Microsoft Project's interop assembly: Project is the host program that loads the
// add-in and does not run here. Only the members that the import and the example call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Microsoft.Office.Interop.MSProject
{
    public enum PjTaskLinkType { pjFinishToStart, pjStartToStart, pjFinishToFinish, pjStartToFinish }

    // Explicit, so a task whose type was never set is not fixed duration.
    public enum PjTaskFixedType { pjFixedDuration = 1 }

    public class Application
    {
        public Project ActiveProject { get; } = new Project();
    }

    public class Project
    {
        public Project()
        {
            Tasks = new Tasks(this);
        }

        public bool NewTasksCreatedAsManual { get; set; }
        public DateTime ProjectStart { get; set; }
        public Tasks Tasks { get; }
        public Resources Resources { get; } = new Resources();
    }

    public abstract class Items<T> : IEnumerable<T>
    {
        protected readonly List<T> items = new List<T>();

        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Tasks : Items<Task>
    {
        private readonly Project project;

        internal Tasks(Project project)
        {
            this.project = project;
        }

        // IDs run 1, 2, ... in the order of adding, so an ID that no task has throws.
        public Task this[int id] => items[id - 1];

        internal int Count => items.Count;

        /// <summary>
        /// The before argument is ignored and the task is always appended, unlike Project, which
        /// inserts the new task ahead of that position.
        /// </summary>
        public Task Add(object name, object before)
        {
            Task task = new Task(project, items.Count + 1, (string)name);
            items.Add(task);
            return task;
        }
    }

    public class Task
    {
        private readonly Project project;
        private double? duration;

        internal Task(Project project, int id, string name)
        {
            this.project = project;
            ID = id;
            Name = name;
            Manual = project.NewTasksCreatedAsManual;
            TaskDependencies = new TaskDependencies();
            Assignments = new Assignments(project);
        }

        public int ID { get; }
        public string Name { get; set; }
        public short OutlineLevel { get; set; } = 1;
        public bool Manual { get; set; }
        public bool Estimated { get; set; } = true;
        public bool Milestone { get; set; }
        public string Text1 { get; set; }
        public string Text2 { get; set; }
        public string Text3 { get; set; }
        public string Text4 { get; set; }
        public string Text5 { get; set; }
        public string Notes { get; set; }
        public DateTime? Start { get; set; }
        public DateTime? Finish { get; set; }
        public double Work { get; set; }
        public PjTaskFixedType Type { get; set; }
        public bool EffortDriven { get; set; }
        public int PercentComplete { get; set; }
        public TaskDependencies TaskDependencies { get; }
        public Assignments Assignments { get; }

        public bool Summary => ID < project.Tasks.Count && project.Tasks[ID + 1].OutlineLevel > OutlineLevel;

        // In minutes: until it is set, 480 for each working day from Start to Finish, both counted.
        // It can be set to minutes or to a text in days such as "0d".
        public dynamic Duration
        {
            get { return duration ?? WorkingDays() * 480d; }
            set { duration = value is string text ? double.Parse(text.TrimEnd('d', 'D'), CultureInfo.InvariantCulture) * 480 : Convert.ToDouble(value); }
        }

        private int WorkingDays()
        {
            int days = 0;
            if (Start == null || Finish == null)
            {
                return days;
            }
            for (DateTime day = Start.Value.Date; day <= Finish.Value.Date; day = day.AddDays(1))
            {
                if (day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday)
                {
                    days++;
                }
            }
            return days;
        }
    }

    public class TaskDependencies : Items<TaskDependency>
    {
        public TaskDependency Add(Task from, PjTaskLinkType type, object lag)
        {
            TaskDependency dependency = new TaskDependency { From = from, Type = type, Lag = lag == System.Type.Missing ? 0 : Convert.ToInt32(lag) };
            items.Add(dependency);
            return dependency;
        }
    }

    public class TaskDependency
    {
        public Task From { get; set; }
        public PjTaskLinkType Type { get; set; }
        public int Lag { get; set; }
    }

    public class Assignments : Items<Assignment>
    {
        private readonly Project project;

        internal Assignments(Project project)
        {
            this.project = project;
        }

        public Assignment Add(object taskID, object resourceID, object units)
        {
            Resource resource = project.Resources.First(r => r.ID == (int)resourceID);
            Assignment assignment = new Assignment { ResourceName = resource.Name, Units = units == System.Type.Missing ? 1 : Convert.ToDouble(units) };
            items.Add(assignment);
            return assignment;
        }
    }

    public class Assignment
    {
        public string ResourceName { get; set; }
        public double Units { get; set; }
    }

    public class Resources : Items<Resource>
    {
        /// <summary>
        /// Here too the before argument is ignored and the resource is always appended; the ID is
        /// simply the count so far plus one.
        /// </summary>
        public Resource Add(object name, object before)
        {
            Resource resource = new Resource { ID = items.Count + 1, Name = (string)name };
            items.Add(resource);
            return resource;
        }
    }

    public class Resource
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
