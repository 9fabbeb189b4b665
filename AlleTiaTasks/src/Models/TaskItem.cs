/*
 * One task in a list: ID, number, subject, optional deadline and an integer state code.
 */
using System;

namespace AlleTia.Tasks.Models
{
    public class TaskItem
    {
        public Guid ID { get; set; }
        public string Number { get; set; }
        public string Subject { get; set; }
        public DateTime? Deadline { get; set; }
        public int State { get; set; }
    }
}
