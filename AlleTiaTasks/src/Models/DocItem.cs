/*
 * One document in a list, identified by ID, with number, optional date, subject and an integer
 * state code.
 */
using System;

namespace AlleTia.Tasks.Models
{
    public class DocItem
    {
        public Guid ID { get; set; }
        public string Number { get; set; }
        public DateTime? Date { get; set; }
        public string Subject { get; set; }
        public int State { get; set; }
    }
}
