// Stands in for XamForms.Controls.Calendar's data types: DateTimeEventArgs, SpecialDate,
// BackgroundPattern and Pattern (the coloured stripes a special date is marked with).
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace XamForms.Controls
{
    public class DateTimeEventArgs : EventArgs
    {
        public DateTime DateTime { get; set; }
    }

    public class SpecialDate
    {
        public SpecialDate(DateTime date)
        {
            Date = date;
        }

        public DateTime Date { get; set; }
        public bool Selectable { get; set; }
        public BackgroundPattern BackgroundPattern { get; set; }
    }

    /// <summary>Stripes laid out row by row, Columns to a row.</summary>
    public class BackgroundPattern
    {
        public BackgroundPattern(int columns)
        {
            Columns = columns;
        }

        public int Columns { get; set; }
        public List<Pattern> Pattern;
    }

    /// <summary>One stripe: its share of the day's width and height, and its colour.</summary>
    public struct Pattern
    {
        public float WidthPercent;
        public float HightPercent;
        public Color Color;
    }
}
