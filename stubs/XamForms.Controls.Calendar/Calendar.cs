// Stands in for XamForms.Controls.Calendar's Calendar: a ContentView showing one month as day
// buttons under a title with previous/next arrows. Special dates are marked with their stripes
// (and disabled when not Selectable), the selected date gets a border, and a tapped day sets
// SelectedDate and raises DateClicked. MultiSelectDates and EnableTitleMonthYearView are kept
// but change nothing: one date is selected at a time and the title opens no month/year view.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace XamForms.Controls
{
    public class Calendar : ContentView
    {
        static BindableProperty Create<T>(string name, T defaultValue) => BindableProperty.Create(
            name, typeof(T), typeof(Calendar), defaultValue, propertyChanged: (b, o, n) => ((Calendar)b).Draw());

        public static readonly BindableProperty SelectedDateProperty = Create<DateTime?>(nameof(SelectedDate), null);
        public static readonly BindableProperty SpecialDatesProperty = Create<ICollection<SpecialDate>>(nameof(SpecialDates), null);
        public static readonly BindableProperty MultiSelectDatesProperty = Create(nameof(MultiSelectDates), false);
        public static readonly BindableProperty EnableTitleMonthYearViewProperty = Create(nameof(EnableTitleMonthYearView), false);
        public static readonly BindableProperty StartDayProperty = Create(nameof(StartDay), DayOfWeek.Sunday);
        public static readonly BindableProperty TitleLabelFormatProperty = Create(nameof(TitleLabelFormat), "MMMM yyyy");
        public static readonly BindableProperty TitleLabelTextColorProperty = Create(nameof(TitleLabelTextColor), Color.Default);
        public static readonly BindableProperty TitleLabelFontFamilyProperty = Create<string>(nameof(TitleLabelFontFamily), null);
        public static readonly BindableProperty TitleLabelFontSizeProperty = Create(nameof(TitleLabelFontSize), 18.0);
        public static readonly BindableProperty TitleLeftArrowTextColorProperty = Create(nameof(TitleLeftArrowTextColor), Color.Default);
        public static readonly BindableProperty TitleRightArrowTextColorProperty = Create(nameof(TitleRightArrowTextColor), Color.Default);
        public static readonly BindableProperty DatesTextColorProperty = Create(nameof(DatesTextColor), Color.Default);
        public static readonly BindableProperty DatesFontFamilyProperty = Create<string>(nameof(DatesFontFamily), null);
        public static readonly BindableProperty DatesFontSizeProperty = Create(nameof(DatesFontSize), 14.0);
        public static readonly BindableProperty WeekdaysFontFamilyProperty = Create<string>(nameof(WeekdaysFontFamily), null);
        public static readonly BindableProperty WeekdaysFontSizeProperty = Create(nameof(WeekdaysFontSize), 14.0);
        public static readonly BindableProperty WeekdaysFontAttributesProperty = Create(nameof(WeekdaysFontAttributes), FontAttributes.None);
        public static readonly BindableProperty SelectedBorderColorProperty = Create(nameof(SelectedBorderColor), Color.Black);
        public static readonly BindableProperty SelectedBorderWidthProperty = Create(nameof(SelectedBorderWidth), 2);
        public static readonly BindableProperty DisabledBorderColorProperty = Create(nameof(DisabledBorderColor), Color.Default);

        public DateTime? SelectedDate { get => (DateTime?)GetValue(SelectedDateProperty); set => SetValue(SelectedDateProperty, value); }
        public ICollection<SpecialDate> SpecialDates { get => (ICollection<SpecialDate>)GetValue(SpecialDatesProperty); set => SetValue(SpecialDatesProperty, value); }
        public bool MultiSelectDates { get => (bool)GetValue(MultiSelectDatesProperty); set => SetValue(MultiSelectDatesProperty, value); }
        public bool EnableTitleMonthYearView { get => (bool)GetValue(EnableTitleMonthYearViewProperty); set => SetValue(EnableTitleMonthYearViewProperty, value); }
        public DayOfWeek StartDay { get => (DayOfWeek)GetValue(StartDayProperty); set => SetValue(StartDayProperty, value); }
        public string TitleLabelFormat { get => (string)GetValue(TitleLabelFormatProperty); set => SetValue(TitleLabelFormatProperty, value); }
        public Color TitleLabelTextColor { get => (Color)GetValue(TitleLabelTextColorProperty); set => SetValue(TitleLabelTextColorProperty, value); }
        public string TitleLabelFontFamily { get => (string)GetValue(TitleLabelFontFamilyProperty); set => SetValue(TitleLabelFontFamilyProperty, value); }
        public double TitleLabelFontSize { get => (double)GetValue(TitleLabelFontSizeProperty); set => SetValue(TitleLabelFontSizeProperty, value); }
        public Color TitleLeftArrowTextColor { get => (Color)GetValue(TitleLeftArrowTextColorProperty); set => SetValue(TitleLeftArrowTextColorProperty, value); }
        public Color TitleRightArrowTextColor { get => (Color)GetValue(TitleRightArrowTextColorProperty); set => SetValue(TitleRightArrowTextColorProperty, value); }
        public Color DatesTextColor { get => (Color)GetValue(DatesTextColorProperty); set => SetValue(DatesTextColorProperty, value); }
        public string DatesFontFamily { get => (string)GetValue(DatesFontFamilyProperty); set => SetValue(DatesFontFamilyProperty, value); }
        public double DatesFontSize { get => (double)GetValue(DatesFontSizeProperty); set => SetValue(DatesFontSizeProperty, value); }
        public string WeekdaysFontFamily { get => (string)GetValue(WeekdaysFontFamilyProperty); set => SetValue(WeekdaysFontFamilyProperty, value); }
        public double WeekdaysFontSize { get => (double)GetValue(WeekdaysFontSizeProperty); set => SetValue(WeekdaysFontSizeProperty, value); }
        public FontAttributes WeekdaysFontAttributes { get => (FontAttributes)GetValue(WeekdaysFontAttributesProperty); set => SetValue(WeekdaysFontAttributesProperty, value); }
        public Color SelectedBorderColor { get => (Color)GetValue(SelectedBorderColorProperty); set => SetValue(SelectedBorderColorProperty, value); }
        public int SelectedBorderWidth { get => (int)GetValue(SelectedBorderWidthProperty); set => SetValue(SelectedBorderWidthProperty, value); }
        public Color DisabledBorderColor { get => (Color)GetValue(DisabledBorderColorProperty); set => SetValue(DisabledBorderColorProperty, value); }

        public event EventHandler<DateTimeEventArgs> DateClicked;

        readonly Label title = new Label { HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalTextAlignment = TextAlignment.Center };
        readonly Button previous = new Button { Text = "<", BackgroundColor = Color.Transparent };
        readonly Button next = new Button { Text = ">", BackgroundColor = Color.Transparent };
        readonly Grid days = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
        List<Button> dayButtons = new List<Button>();
        DateTime month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

        public Calendar()
        {
            for (int i = 0; i < 7; i++)
                days.ColumnDefinitions.Add(new ColumnDefinition());
            previous.Clicked += (s, e) => { month = month.AddMonths(-1); Draw(); };
            next.Clicked += (s, e) => { month = month.AddMonths(1); Draw(); };
            Content = new StackLayout
            {
                Children = { new StackLayout { Orientation = StackOrientation.Horizontal, Children = { previous, title, next } }, days }
            };
            Draw();
        }

        /// <summary>The shown month's day buttons: index 0 is day 1.</summary>
        public IReadOnlyList<Button> DayButtons => dayButtons;

        public void RaiseSpecialDatesChanged() => Draw();

        void Tap(DateTime date)
        {
            SelectedDate = date;
            DateClicked?.Invoke(this, new DateTimeEventArgs { DateTime = date });
        }

        void Draw()
        {
            title.Text = month.ToString(TitleLabelFormat);
            title.TextColor = TitleLabelTextColor;
            title.FontFamily = TitleLabelFontFamily;
            title.FontSize = TitleLabelFontSize;
            previous.TextColor = TitleLeftArrowTextColor;
            next.TextColor = TitleRightArrowTextColor;

            days.Children.Clear();
            var names = CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedDayNames;
            for (int c = 0; c < 7; c++)
                days.Children.Add(new Label
                {
                    Text = names[((int)StartDay + c) % 7],
                    FontFamily = WeekdaysFontFamily,
                    FontSize = WeekdaysFontSize,
                    FontAttributes = WeekdaysFontAttributes,
                    HorizontalTextAlignment = TextAlignment.Center
                }, c, 0);

            dayButtons = new List<Button>();
            int offset = ((int)month.DayOfWeek - (int)StartDay + 7) % 7;
            // Only the shown month's own days get buttons, starting in row 1 after the weekday
            // names. Days of the neighbouring months are not drawn, unlike the library calendar,
            // which fills the first and last weeks with them.
            for (var date = month; date.Month == month.Month; date = date.AddDays(1))
            {
                var day = date;
                var special = SpecialDates?.FirstOrDefault(s => s.Date.Date == day);
                var button = new Button
                {
                    Text = day.Day.ToString(),
                    TextColor = DatesTextColor,
                    FontFamily = DatesFontFamily,
                    FontSize = DatesFontSize,
                    BackgroundColor = Color.Transparent,
                    IsEnabled = special == null || special.Selectable
                };
                if (SelectedDate?.Date == day)
                {
                    button.BorderColor = SelectedBorderColor;
                    button.BorderWidth = SelectedBorderWidth;
                }
                else if (!button.IsEnabled)
                {
                    button.BorderColor = DisabledBorderColor;
                    button.BorderWidth = 1;
                }
                button.Clicked += (s, e) => Tap(day);
                int cell = offset + day.Day - 1;
                days.Children.Add(new Grid { Children = { Stripes(special?.BackgroundPattern), button } }, cell % 7, 1 + cell / 7);
                dayButtons.Add(button);
            }
        }

        // The pattern's stripes as BoxViews behind the day button, sized by their percentages.
        static View Stripes(BackgroundPattern pattern)
        {
            var grid = new Grid { RowSpacing = 0, ColumnSpacing = 0, InputTransparent = true };
            if (pattern?.Pattern == null)
                return grid;
            int columns = Math.Max(1, pattern.Columns);
            double height = 0;
            for (int i = 0; i < pattern.Pattern.Count; i++)
            {
                var stripe = pattern.Pattern[i];
                if (i % columns == 0)
                {
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(stripe.HightPercent, GridUnitType.Star) });
                    height += stripe.HightPercent;
                }
                if (i < columns)
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(stripe.WidthPercent, GridUnitType.Star) });
                grid.Children.Add(new BoxView { Color = stripe.Color }, i % columns, i / columns);
            }
            if (height < 1)
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1 - height, GridUnitType.Star) });
            return grid;
        }
    }
}
