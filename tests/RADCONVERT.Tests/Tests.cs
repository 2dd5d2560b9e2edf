/*
 * Runs the RAD_CONVERT parts as loaded assemblies on synthetic input and checks the CSV files they
 * leave behind. PartRun writes whole days of hourly rows in Shift_JIS into a temporary folder. It
 * switches the working folder and culture, invokes either Main or one private static stage by
 * reflection, then restores both. Each fixture class does this once, and its tests only read the
 * outputs. RuleTests instead calls two private radiation methods directly, feeding one's output
 * into the other.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Xunit;

// Each Main works on the files of the current folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RADCONVERT.Tests
{
    /// <summary>One run of a part's Main (or of the given stage of it) in a new working folder, on an
    /// outH_Rad_Trend.csv of whole days from 1982-01-01 (no 29 February) and a 365-row UnryoRate.csv.</summary>
    public abstract class PartRun : IDisposable
    {
        /// <summary>
        /// Each fixture gets its own temporary folder, deleted with its contents by Dispose, so
        /// runs never see each other's files.
        /// </summary>
        public readonly string Folder = Directory.CreateTempSubdirectory("radconvert").FullName;
        /// <summary>
        /// Input holds every data row as its cells in file order, 24 per day, so day d owns
        /// Input[d*24] through Input[d*24+23].
        /// </summary>
        public readonly List<string[]> Input = new List<string[]>();
        public readonly List<DateTime> Days = new List<DateTime>();

        protected PartRun(string part, int days, string stage = null)
        {
            // Shift_JIS needs the code-pages provider on .NET; Write and Read both depend on it.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // A fixed seed gives every run the same input.
            Random random = new Random(1);
            for (DateTime day = new DateTime(1982, 1, 1); Days.Count < days; day = day.AddDays(1))
            {
                // Skipping 29 February keeps each year at 365 days; 790 days from 1982-01-01 are
                // 730 in 1982–83 plus 31 + 28 + 1 in 1984, ending on 1 March 1984.
                if (day.Month == 2 && day.Day == 29)
                    continue;
                Days.Add(day);
                // The cloud value is 0 or 10 and holds for all 24 hours of its day.
                int cloud = random.Next(2) * 10;
                for (int hour = 0; hour < 24; hour++)
                {
                    double dbt = Math.Round(random.NextDouble() * 20 - 10, 2);
                    double w = Math.Round(random.NextDouble() * 4 - 2, 2);
                    // Only hours 9 to 15 get a nonzero value, 0.5 to 0.8, so the residual (value
                    // less 0.45) is nonzero in exactly those seven hours.
                    double atm = 9 <= hour && hour <= 15 ? Math.Round(0.5 + random.NextDouble() * 0.3, 3) : 0;
                    double residual = atm == 0 ? 0 : Math.Round(atm - 0.45, 3);
                    // Columns 5–7 are always 0, and columns 8 and 9 repeat 2 and 3. Invariant
                    // formatting keeps '.' as the decimal mark, so commas only separate cells.
                    Input.Add(new object[] { day.ToString("yyyy/MM/dd"), hour, dbt, w, atm, 0, 0, 0, dbt, w, residual, cloud }
                        .Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)).ToArray());
                }
            }
            Write("outH_Rad_Trend.csv", new[] { "日付,時刻,乾球温度[C]" }.Concat(Input.Select(r => string.Join(",", r))));
            // Row i (1 to 365) holds i, i, 365 - i and i/365; the fourth value is expected back in
            // dailyDataAVE.csv.
            Write("UnryoRate.csv", Enumerable.Range(1, 365).Select(i => i + ", " + i + ", " + (365 - i) + ", " + i / 365.0));

            string previous = Directory.GetCurrentDirectory();
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // The working folder is process-wide, which is why the assembly disables test
                // parallelization; finally restores it and the culture even if the run throws.
                Directory.SetCurrentDirectory(Folder);
                CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
                // Without a stage the entry point gets an empty argument array; otherwise the
                // named non-public static method of RAD_CONVERT.Program runs with no arguments.
                if (stage == null)
                    Assembly.Load(part).EntryPoint.Invoke(null, new object[] { new string[0] });
                else
                    Assembly.Load(part).GetType("RAD_CONVERT.Program").GetMethod(stage, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Read splits on ',' without trimming, so cells written after ", " keep a leading space.
        /// </summary>
        void Write(string file, IEnumerable<string> lines) =>
            File.WriteAllLines(Path.Combine(Folder, file), lines, Encoding.GetEncoding("Shift_JIS"));

        /// <summary>The cells of each line of an output file, header included.</summary>
        public string[][] Read(string file) =>
            File.ReadLines(Path.Combine(Folder, file), Encoding.GetEncoding("Shift_JIS")).Select(l => l.Split(',')).ToArray();

        public static double Number(string cell) => double.Parse(cell, CultureInfo.InvariantCulture);

        public static DateTime Date(string cell) => DateTime.Parse(cell, CultureInfo.InvariantCulture);

        public void Dispose() => Directory.Delete(Folder, true);
    }

    /// <summary>Part 001 on input from 1982-01-01 through 1984-03-01, across a leap year's February.</summary>
    public class Run001 : PartRun
    {
        /// <summary>
        /// 790 days carry the input across 1984's February.
        /// </summary>
        public Run001() : base("001_RADCONVERT", 790) { }
    }

    public class Run002 : PartRun
    {
        /// <summary>
        /// Ten days, 240 rows, against which random.csv is checked row by row.
        /// </summary>
        public Run002() : base("002_RADCONVERT", 10) { }
    }

    /// <summary>002's own makeDailyAverageData, which its Main doesn't start, on Run001's days.</summary>
    public class Run002DailyAverage : PartRun
    {
        /// <summary>
        /// Uses the same 790 days as Run001, so both parts' hourly averaging faces the same
        /// leap-year input.
        /// </summary>
        public Run002DailyAverage() : base("002_RADCONVERT", 790, "makeDailyAverageData") { }
    }

    public class Part001Tests : IClassFixture<Run001>
    {
        readonly Run001 run;

        public Part001Tests(Run001 run) => this.run = run;

        [Fact]
        public void MakeDailyAverageDataWritesDailyHourOfYearAndDayOfYearMeans()
        {
            // Skip(1) drops the header; row d then belongs to Days[d].
            string[][] daily = run.Read("dailyData.csv").Skip(1).ToArray();
            Assert.Equal(run.Days.Count, daily.Length);
            for (int d = 0; d < daily.Length; d++)
            {
                var day = run.Input.GetRange(d * 24, 24);
                Assert.Equal(day.Average(r => PartRun.Number(r[8])), PartRun.Number(daily[d][1]), 9);
                Assert.Equal(day.Average(r => PartRun.Number(r[9])), PartRun.Number(daily[d][2]), 9);
                // Zero residuals are the hours outside 9 to 15 and are left out. The mean of the
                // seven others is compared as two-decimal text.
                double transmissivity = day.Select(r => PartRun.Number(r[10])).Where(v => v != 0).Average();
                Assert.Equal(transmissivity.ToString("F2", CultureInfo.InvariantCulture), daily[d][3]);
            }

            string[][] hourlyAverage = run.Read("hourlyDataAVE.csv").Skip(1).ToArray();
            Assert.Equal(8760, hourlyAverage.Length);
            for (int hour = 0; hour < 24; hour++)
            {
                // 1 January occurs in 1982, 1983 and 1984, giving three rows per hour. The
                // expected value still divides their sum by 18, not 3.
                var firstOfJanuary = run.Input.Where(r => r[0].EndsWith("/01/01") && r[1] == hour.ToString()).ToArray();
                Assert.Equal("01/01", hourlyAverage[hour][0]);
                // Output columns 2–4 correspond to input columns 8–10.
                for (int column = 2; column <= 4; column++)
                    Assert.Equal(firstOfJanuary.Sum(r => PartRun.Number(r[column + 6])) / 18,
                        PartRun.Number(hourlyAverage[hour][column]), 9);
            }

            string[][] dailyAverage = run.Read("dailyDataAVE.csv");
            // No header is skipped here: all 365 lines are data.
            Assert.Equal(365, dailyAverage.Length);
            for (int d = 0; d < 365; d++)
                Assert.Equal((d + 1) / 365.0, PartRun.Number(dailyAverage[d][4]));
        }

        [Fact]
        public void MakeDailyAverageDataGoesFrom28FebruaryTo1MarchInALeapYear()
        {
            // Days holds no 29 February, so equality shows the output steps from 28 February
            // straight to 1 March 1984.
            Assert.Equal(run.Days, run.Read("dailyData.csv").Skip(1).Select(r => PartRun.Date(r[0])));
            Assert.Equal(run.Days.SelectMany(d => Enumerable.Range(0, 24).Select(h => d.AddHours(h))),
                run.Read("hourlyData.csv").Skip(1).Select(r => PartRun.Date(r[0]).AddHours(int.Parse(r[1]))));
        }
    }

    public class Part002Tests : IClassFixture<Run002>
    {
        readonly Run002 run;

        public Part002Tests(Run002 run) => this.run = run;

        [Fact]
        public void RemoveRandomWritesMeasuredLessSeasonalAndDailyParts()
        {
            string[][] random = run.Read("random.csv").Skip(1).ToArray();
            Assert.Equal(run.Input.Count, random.Length);
            for (int i = 0; i < random.Length; i++)
            {
                // Cell 0 is a date and becomes 0; every other cell parses as a number.
                double[] row = random[i].Select((cell, k) => k == 0 ? 0 : PartRun.Number(cell)).ToArray();
                Assert.Equal(new[] { run.Input[i][8], run.Input[i][9], run.Input[i][10] }.Select(PartRun.Number), row.Skip(2).Take(3));
                // Columns 8–10 must equal columns 2–4 less columns 5–7.
                Assert.Equal(row[2] - row[5], row[8], 9);
                Assert.Equal(row[3] - row[6], row[9], 9);
                Assert.Equal(row[4] - row[7], row[10], 9);
                // An hour whose measured value in column 4 is 0 must also get 0 in column 7.
                if (row[4] == 0)
                    Assert.Equal(0, row[7]);
            }
            // One row per day, plus the header.
            Assert.Equal(run.Days.Count, run.Read("random_daily.csv").Length - 1);
        }

        [Fact]
        public void TestChecksTwentyYearsOfGeneratedSapporoWeather()
        {
            string[][] result = run.Read("TestResult.csv").Skip(1).ToArray();
            Assert.Equal(20 * 8760, result.Length);
            foreach (string[] row in result)
            {
                int hour = int.Parse(row[1]);
                // Hours before 4 or after 20 must hold zeros in cells 5–8; hours 9 to 14 must keep
                // cell 6 within 0.1–1 and cell 8 within 0–1.
                if (hour < 4 || 20 < hour)
                    Assert.Equal(new[] { "0", "0", "0", "0" }, row.Skip(5).Take(4));
                else if (9 <= hour && hour <= 14)
                {
                    Assert.InRange(PartRun.Number(row[6]), 0.1, 1);
                    Assert.InRange(PartRun.Number(row[8]), 0, 1);
                }
            }

            string[][] days = run.Read("UnryoDay2.csv");
            // 7305 days are 20 years from 1981 with five leap days (1984, 1988, 1992, 1996, 2000);
            // this file has no header.
            Assert.Equal(Enumerable.Range(0, 7305).Select(d => new DateTime(1981, 1, 1).AddDays(d)), days.Select(r => PartRun.Date(r[0])));
            // Each date maps to its distinct trimmed cloud values. A day with a single value must
            // repeat it; a mixed day must read "5". Only dates that appear in TestResult, compared
            // as raw strings, are checked.
            var hourlyCloud = result.GroupBy(r => r[0]).ToDictionary(g => g.Key, g => g.Select(r => r[9].Trim()).Distinct().ToArray());
            foreach (string[] day in days.Where(r => hourlyCloud.ContainsKey(r[0])))
                Assert.Equal(hourlyCloud[day[0]].Length == 1 ? hourlyCloud[day[0]][0] : "5", day[1]);
        }
    }

    public class Part002DailyAverageTests : IClassFixture<Run002DailyAverage>
    {
        readonly Run002DailyAverage run;

        public Part002DailyAverageTests(Run002DailyAverage run) => this.run = run;

        [Fact]
        public void MakeDailyAverageDataSumsEachHourUnderItsOwnDateAfterALeapYearsFebruary()
        {
            // Keys are "MM/dd,hour": Substring(5) drops the "yyyy/" prefix, merging every year's
            // rows for that slot.
            var hours = run.Input.GroupBy(r => r[0].Substring(5) + "," + r[1]).ToDictionary(g => g.Key, g => g.ToArray());
            string[][] hourlyAverage = run.Read("hourlyDataAVE.csv").Skip(1).ToArray();
            Assert.Equal(8760, hourlyAverage.Length);
            foreach (string[] slot in hourlyAverage)
            {
                // A slot with no input rows expects sums of 0.
                string[][] rows = hours.GetValueOrDefault(slot[0] + "," + slot[1].Trim(), new string[0][]);
                for (int column = 2; column <= 4; column++)
                    Assert.Equal(rows.Sum(r => PartRun.Number(r[column + 6])) / 18, PartRun.Number(slot[column]), 9);
            }
        }
    }

    public class RuleTests
    {
        [Theory]
        [InlineData("001_RADCONVERT")]
        [InlineData("002_RADCONVERT")]
        public void GetATMTransClampsOutOfRangeRadiationAndInvertsTheSkyModel(string part)
        {
            Type program = Assembly.Load(part).GetType("RAD_CONVERT.Program");
            MethodInfo getATMTrans = program.GetMethod("getATMTrans", BindingFlags.NonPublic | BindingFlags.Static);
            MethodInfo getRadiation = program.GetMethod("getDirectAndDiffuseRadiation", BindingFlags.NonPublic | BindingFlags.Static);
            double sinH = 0.6, exRadiation = 1360;
            // Indices 3 and 4 receive the direct and diffuse out values for transmissivity 0.6.
            object[] radiation = { 0.6, sinH, exRadiation, null, null };
            getRadiation.Invoke(null, radiation);
            // Global horizontal radiation is the direct part times sinH plus the diffuse part.
            double global = (double)radiation[3] * sinH + (double)radiation[4];

            // The cases are -1, giving 0 and failure; 1360 × 0.6 + 1 = 817, above the
            // top-of-atmosphere value, giving 1 and failure; and the model's own global value,
            // which must recover 0.6 with success.
            foreach (var (given, transmissivity, success) in new[] { (-1.0, 0.0, false), (exRadiation * sinH + 1, 1.0, false), (global, 0.6, true) })
            {
                object[] arguments = { sinH, exRadiation, given, null };
                Assert.Equal(transmissivity, (double)getATMTrans.Invoke(null, arguments), 4);
                Assert.Equal(success, (bool)arguments[3]);
            }
        }
    }
}
