/*
 * Describes a survey: a nullable ID, a title, a deletion flag and its questions.
 */
using System.Collections.Generic;
using Plugin.Media.Abstractions;

namespace FENRATRA.Models
{
    public class Survey
    {
        public int? ID { get; set; }
        public string Title { get; set; }
        public bool isDeleted { get; set; }

        public List<Question> Question { get;set; }
    }
}
