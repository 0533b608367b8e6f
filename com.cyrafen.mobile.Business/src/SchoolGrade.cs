/*
 * Models test scores as nested lists: SchoolGrade holds Years, each Year holds Grades, and each
 * Grade holds Subjects with a state score and a school score. Every constructor creates its list
 * empty, so callers can add items without null checks. Nothing here reads JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace com.cyrafen.mobile.Business
{
    public class SchoolGrade
    {
        public SchoolGrade()
        {
            Years = new List<Year>();
        }

        public List<Year> Years { get; set; }
    }

    public class Year
    {
        public Year()
        {
            Value = 0;
            Grades = new List<Grade>();
        }

        public int Value { get; set; }

        public List<Grade> Grades { get; set; }
    }
    public class Grade
    {
        public Grade()
        {
            Value = "N/A";
            Subjects = new List<Subject>();
        }

        public string Value { get; set; }

        public List<Subject> Subjects { get; set; }
    }

    public class Subject
    {
        public Subject()
        {
            Value = "N/A";
            StateScore = 0;
            SchoolScore = 0;
        }

        public string Value { get; set; }

        public float StateScore { get; set; }

        public float SchoolScore { get; set; }
    }
    
}
