/*
 * An employee, as an ID paired with the FIO text.
 */
using System;

namespace AlleTia.Tasks.Models
{
    public class Employee
    {
        public Guid ID { get; set; }
        public string FIO { get; set; }
    }
}
