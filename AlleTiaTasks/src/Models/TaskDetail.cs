/*
 * Detail of a task: its action, supervisor, description and attached files.
 */
using System;
using System.Collections.Generic;

namespace AlleTia.Tasks.Models
{
    public class TaskDetail
    {
        public string Action { get; set; }
        public string Supervisor { get; set; }
        public string Description { get; set; }
        public List<FileItem> Files { get; set; }
    }
}
