/*
 * Detail of one document: state name, side, a nullable Summa and attached files.
 */
using System.Collections.Generic;

namespace AlleTia.Tasks.Models
{
    public class DocDetail
    {
        public string StateName { get; set; }
        public string Side { get; set; }
        public double? Summa { get; set; }
        public List<FileItem> Files { get; set; }
    }
}
