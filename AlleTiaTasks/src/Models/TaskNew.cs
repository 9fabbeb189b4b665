/*
 * Input for creating a task. Unlike TaskItem, its Deadline is required rather than nullable.
 */
using System;

namespace AlleTia.Tasks.Models
{
    public class TaskNew
    {
        public string Subject { get; set; }
        public DateTime Deadline { get; set; }
        public Guid Respondent { get; set; }
        public string Description { get; set; }
    }
}
