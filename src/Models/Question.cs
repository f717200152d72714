/*
 * Describes one survey question: a type string, its text, its answer choices, a single free-text
 * answer and whether answering is required.
 */
using FENRATRA.CustomControls;
using FENRATRA.Views;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace FENRATRA.Models
{
    public class Question
    {
        /// <summary>
        /// Nullable, so a question can exist without an ID assigned.
        /// </summary>
        public int? ID { get; set; }
        public string Type { get; set; }
        public string Text { get; set; }
        public List<Option> options { get; set; }
        public string SingleAnswerText { get; set; }
        public bool Required { get; set; }
    }
}
