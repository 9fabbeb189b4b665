/*
 * Describes an attached file by its ID, file name and comment.
 */
using System;

namespace AlleTia.Tasks.Models
{
    public class FileItem
    {
        public Guid ID { get; set; }
        public string FileName { get; set; }
        public string Comment { get; set; }
    }
}
