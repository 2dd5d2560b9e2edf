/*
 * Turns twenty years of hourly temperature, humidity and solar radiation records, plus
 * three-hourly cloud readings, into the statistics of a stochastic weather model, and also
 * generates and checks synthetic years. Each static method is one stage: it reads CSV files that
 * earlier stages wrote under fixed names in the working directory and writes new ones, so the
 * stages must run in data order. That order is hourly files, cloud files, atmospheric
 * transmittance, detrending, averages, Fourier seasonal and diurnal curves, residuals and
 * autoregression inputs. Rows are matched only by position, so the stages count days and hours
 * themselves and skip February 29 where their files lack it. Seasonal and diurnal shapes come from
 * fixed Fourier coefficient tables, and the daily ones are spline-interpolated to hourly values;
 * Main runs one stage.
 */
using System;
using System.Text;
using System.IO;
using Popolo;
using Popolo.Weather;
using Popolo.Numerics;
using System.Collections.Generic;
using System.Net;

namespace RAD_CONVERT
{
    class Program
    {
        enum Location { Tokyo, Osaka, Fukuoka, Sapporo, Sendai, Naha }
        const Location LOCATION = Location.Sapporo;

        /// <summary>
        /// Runs a single stage, makeDailyAverageData, which needs outH_Rad_Trend.csv and
        /// UnryoRate.csv to already exist in the working directory.
        /// </summary>
        static void Main(string[] args)
        {
            // Shift_JIS is not among the encodings built into .NET Core and later, so this
            // provider must be registered before any Encoding.GetEncoding("Shift_JIS") call;
            // without it the first reader or writer of every stage throws.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            makeDailyAverageData();
        }

        /// <summary>
        /// 最初に作る CSV ファイルを作る関数
        /// </summary>
        static void convertAMEDAS()
        {
            // Merges each year's temperature (t), humidity (x) and radiation (i) files into one
            // hourly file, one daily-summary file and one monthly-summary file; a year's three
            // inputs are read in lockstep, one row per day, with columns 1 to 24 holding the
            // hours.
            string path = Directory.GetCurrentDirectory();
            // startTime is never reset and advances one hour per value across all twenty years, so
            // each yearly file must hold exactly one row per calendar day, February 29 included,
            // or every later date label shifts.
            DateTime startTime = new DateTime(1981, 1, 1);

            using (StreamWriter swh = new StreamWriter("outH.csv", false, Encoding.GetEncoding("Shift_JIS"))) //時刻別ファイル
            using (StreamWriter swd = new StreamWriter("outD.csv", false, Encoding.GetEncoding("Shift_JIS"))) //日積算ファイル
            using (StreamWriter swm = new StreamWriter("outM.csv", false, Encoding.GetEncoding("Shift_JIS"))) //月別ファイル
            {
                // 1981 to 2000 inclusive gives twenty years; the paths join the working directory
                // and the data folder with backslashes.
                for (int year = 1981; year <= 2000; year++)
                {
                    using (StreamReader srt = new StreamReader(path + "\\data\\" + year + "t.csv", Encoding.GetEncoding("Shift_JIS")))
                    using (StreamReader srx = new StreamReader(path + "\\data\\" + year + "x.csv", Encoding.GetEncoding("Shift_JIS")))
                    using (StreamReader sri = new StreamReader(path + "\\data\\" + year + "i.csv", Encoding.GetEncoding("Shift_JIS")))
                    {
                        srt.ReadLine(); //各ファイルの先頭行を読み飛ばす
                        srx.ReadLine();
                        sri.ReadLine();

                        // month starts at 12 so that the first row of each year, a January date,
                        // fails the comparison below and opens a new month heading; e.g.
                        // 1981-01-01 gives Month 1 != 12.
                        int month = 12;
                        int day = 0;
                        double monthTemp = 0;
                        double monthHumi = 0;
                        double monthRad = 0;
                        double monthMaxRad = 0;

                        string sLine;

                        // srt drives the loop while srx and sri are read once per srt row without
                        // a null check, so they need at least as many rows; otherwise ReadLine
                        // returns null and Split throws a NullReferenceException.
                        while ((sLine = srt.ReadLine()) != null)
                        {
                            // The date is written before the hour loop because that loop moves
                            // startTime forward by 24 hours.
                            swd.Write(startTime.ToShortDateString() + ", ");

                            // This runs before any hour of the day is added, so day and the
                            // monthly sums are reset on the first day of each month.
                            if (startTime.Month != month)
                            {
                                day = 0;
                                //月の見出しを出力
                                swm.Write(startTime.Year + "/" + startTime.Month + ", ");
                                monthTemp = monthHumi = monthRad = monthMaxRad = 0;
                                month = startTime.Month;
                            }


                            //一日の積算値
                            double dayTemp = 0;
                            double dayHumi = 0;
                            double dayRad = 0;
                            double dayMaxRad = 0;


                            //ここで配列に格納
                            string[] tLine = sLine.Split(new char[] { ',' });
                            string[] xLine = srx.ReadLine().Split(new char[] { ',' });
                            string[] iLine = sri.ReadLine().Split(new char[] { ',' });

                            // Column 0 of each row is the date and columns 1 to 24 the hourly
                            // values; each hourly line is stamped before AddHours, so a day's
                            // lines carry 0:00 through 23:00.
                            for (int hour = 1; hour <= 24; hour++)
                            {
                                dayTemp += double.Parse(tLine[hour]);
                                dayHumi += double.Parse(xLine[hour]);
                                dayRad += double.Parse(iLine[hour]);
                                // dayMaxRad starts at 0, so the daily peak is never below zero
                                // even if every reading is negative.
                                dayMaxRad = Math.Max(dayMaxRad, double.Parse(iLine[hour]));

                                swh.Write(startTime.ToShortDateString() + "," + startTime.ToShortTimeString());
                                swh.Write(", " + tLine[hour]);
                                swh.Write(", " + xLine[hour]);
                                swh.Write(", " + iLine[hour]);

                                swh.WriteLine();

                                startTime = startTime.AddHours(1);

                            }
                            // day counts the days already summed into the current month and is the
                            // divisor of the monthly means.
                            day++;
                            // Daily line: mean temperature and mean humidity over 24 hours and the
                            // peak hourly radiation, each to three decimals; e.g. temperatures
                            // summing to 120.0 give 5.000.
                            swd.WriteLine((dayTemp / 24).ToString("F3") + ", " + (dayHumi / 24).ToString("F3") + ", " + dayMaxRad.ToString("F3"));

                            monthTemp += dayTemp;
                            monthHumi += dayHumi;
                            monthRad += dayRad;
                            // After 24 hours startTime is midnight of the next day, so the month
                            // test below is true only on a month's last day; the monthly line
                            // divides the hourly sums by day*24, e.g. 31 days give 744 hours, and
                            // monthMaxRad/day is the mean daily peak.
                            monthMaxRad += dayMaxRad;

                            //月最終日であるなら
                            if (startTime.Month != month)
                            {

                                //月の平均値を出力
                                swm.WriteLine((monthTemp / (day * 24)).ToString("F3") + ", " + (monthHumi / (day * 24)).ToString("F3") + ", " + (monthMaxRad / day).ToString("F3"));

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes daily rows of transmittance residuals for 1982 through 1999, split by the day
        /// class in UnryoDay.csv: class 10 days go to one file, class 0 days to another, and both
        /// go to a combined file; class 5 days write nothing.
        /// </summary>
        static void selectCC()
        {
            using (StreamWriter swC10 = new StreamWriter("Unryo10.csv", false, Encoding.GetEncoding("Shift_JIS")))
            using (StreamWriter swC0 = new StreamWriter("Unryo00.csv", false, Encoding.GetEncoding("Shift_JIS")))
            using (StreamWriter swCA = new StreamWriter("Unryo00And10.csv", false, Encoding.GetEncoding("Shift_JIS")))
            using (StreamReader sr = new StreamReader("UnryoDay.csv", Encoding.GetEncoding("Shift_JIS")))
            using (StreamReader sr2 = new StreamReader("random.csv", Encoding.GetEncoding("Shift_JIS")))
            {
                // random.csv has one header line; UnryoDay.csv has none.
                sr2.ReadLine();

                //始めの365日は読み飛ばしておく
                for (int i = 0; i < 365; i++)
                    sr.ReadLine();

                // UnryoDay.csv starts at 1981-01-01 and 1981 has 365 days, so the skipped lines
                // leave sr at 1982-01-01, the first date of random.csv.
                DateTime time = new DateTime(1982, 1, 1);
                string sLine;
                // The loop ends through the break below once time reaches 2000, not at the end of
                // the file.
                while ((sLine = sr.ReadLine()) != null)
                {
                    // Column 1 holds the day class written by checkCloud: 10, 0 or 5.
                    int flag = int.Parse(sLine.Split(new char[] { ',' })[1]);

                    //2/29は除去しておく
                    if (time.Month != 2 || time.Day != 29)
                    {
                        //余計な文字を書き込まないように分岐を作成
                        if (flag == 10)
                        {
                            // Only the date is written here; the row is completed by the 24 values
                            // and the line end written under the same flag test.
                            swC10.Write(time.ToShortDateString());
                            swCA.Write(time.ToShortDateString());
                        }
                        else if (flag == 0)
                        {
                            swC0.Write(time.ToShortDateString());
                            swCA.Write(time.ToShortDateString());
                        }

                        // random.csv has no February 29 rows, so its 24 rows are consumed only for
                        // other days. They are also consumed on class 5 days, where nothing is
                        // written, which keeps both files on the same date.
                        for (int hour = 0; hour < 24; hour++)
                        {
                            sLine = sr2.ReadLine();
                            // Column 10 is the first transmittance residual, I(t)1, written by
                            // removeRandom.
                            string cc = sLine.Split(new char[] { ',' })[10];

                            //値が0ならば空白にしておく
                            if (double.Parse(cc) == 0)
                                cc = " ";

                            // The " " markers written for zero values let makeARData_CC find where
                            // each day's non-blank values start and end.
                            if (flag == 10)
                            {
                                swC10.Write("," + cc);
                                swCA.Write("," + cc);
                            }
                            else if (flag == 0)
                            {
                                swC0.Write("," + cc);
                                swCA.Write("," + cc);
                            }
                        }

                        if (flag == 10)
                        {
                            swC10.WriteLine();
                            swCA.WriteLine();
                        }
                        else if (flag == 0)
                        {
                            swC0.WriteLine();
                            swCA.WriteLine();
                        }
                    }
                    time = time.AddDays(1);
                    // Stops after 1999-12-31.
                    if (1999 < time.Year)
                        break;
                }
            }
        }

        /// <summary>
        /// ウェブから雲量データを取得する
        /// </summary>
        static void getWeb()
        {
            // Downloads one page per day and saves that day's seven three-hourly cloud amounts as
            // date, hour, amount rows of Unryo.csv.
            DateTime time = new DateTime(1981, 1, 1);

            using (StreamWriter sw = new StreamWriter("Unryo.csv", false, Encoding.GetEncoding("Shift_JIS")))
            {
                // 7305 days are 1981-01-01 through 2000-12-31: 20 × 365 plus 5 leap days (1984,
                // 1988, 1992, 1996, 2000).
                for (int i = 0; i < 7305; i++)
                {
                    using WebClient wc = new WebClient();

                    // The station fields of the query are fixed; only year, month and day change.
                    // Each WebClient is disposed at the end of its iteration by the using
                    // declaration.
                    string html = wc.DownloadString("http://www.data.jma.go.jp/obd/stats/etrn/view/hourly_s1.php?prec_no=14&block_no=47412&year=" + time.Year + "&month=" + time.Month + "&day=" + time.Day + "&view=");

                    // The page is split into raw text lines because the parse below depends on
                    // fixed line positions.
                    string[] temp = html.Split(new char[] { '\n' });

                    for (int j = 0; j < 7; j++)
                    {
                        //フォーマットが変わっていなければ 128 + 3 * j 行目
                        string[] cells = temp[128 + j * 3].Split(new string[] { "</td><td class=\"data_0_0\">" }, StringSplitOptions.None);
                        // The second-to-last cell of the split line is taken as the cloud amount,
                        // and a trailing '+' or '-' is removed so that int.Parse in checkCloud
                        // accepts it; e.g. "9+" becomes "9".
                        string cc = cells[cells.Length - 2].TrimEnd(new char[] { '+', '-' });
                        sw.WriteLine(time.ToShortDateString() + "," + ((1 + j) * 3) + "," + cc);
                    }

                    time = time.AddDays(1);
                    // The printed date is the next day to fetch, shown as progress.
                    Console.WriteLine(time.ToShortDateString()); //途中経過報告
                }
            }
        }

        /// <summary>
        /// Makes three passes over Unryo.csv, each taking a day's seven rows in order. The first
        /// counts overcast and other readings per day of year and expands each reading to hourly
        /// rows. The second classifies each day, and the third counts clear/cloudy transitions per
        /// day of year and derives two-state chain probabilities.
        /// </summary>
        static void checkCloud()
        {
            //雲量ファイルを作る関数
            using (StreamWriter sw2 = new StreamWriter("UnryoRate.csv", false, Encoding.GetEncoding("Shift_JIS")))
            using (StreamWriter sw1 = new StreamWriter("UnryoAll.csv", false, Encoding.GetEncoding("Shift_JIS"))) //時刻別の雲量
            {
                // First pass: the per-day-of-year overcast counts and the hourly expansion.
                using (StreamReader sr = new StreamReader("Unryo.csv", Encoding.GetEncoding("Shift_JIS")))
                {
                    //ここでUnryo.csvを一行づつ読み込む
                    DateTime time = new DateTime(1981, 1, 1);

                    // Indexes 0 to 364 are days of the year without February 29; cn counts
                    // readings of 10 and cs all other readings.
                    int[] cn = new int[365];
                    int[] cs = new int[365];

                    // count starts at -1 so that the first midnight moves it to index 0.
                    int count = -1;

                    string allStr;
                    while ((allStr = sr.ReadLine()) != null)
                    {
                        string[] tempStr = allStr.Split(new char[] { ',' });

                        //雲ならcnを、空ならcsを増やす
                        if (time.Month != 2 || time.Day != 29)
                        {
                            // time is at exactly 0:00 when a day's "3" reading arrives, because
                            // the expansion below moves time to 5:00 after that reading and to the
                            // next midnight after the "21" reading.
                            if (time.Hour == 0)
                            {
                                count++;
                                if (count == 365)
                                    count = 0;
                            }
                            // Only a reading of exactly 10 counts as overcast; 0 to 9 all go to
                            // cs.
                            if (int.Parse(tempStr[2]) == 10)
                                cn[count]++;
                            else
                                cs[count]++;
                        }

                        //3時間毎の雲量を1時間毎に展開する
                        //3時点目に得られる量
                        if (tempStr[1] == "3")
                        {
                            // The "3" reading covers hours 0 to 4: two lines for hours 0 and 1 are
                            // written here, and three lines for 2, 3 and 4 below.
                            sw1.WriteLine(time.ToShortDateString() + ", 0, " + tempStr[2]);
                            sw1.WriteLine(time.ToShortDateString() + ", 1, " + tempStr[2]);

                            time = time.AddHours(2);
                        }

                        // Each reading covers the hour time is at and the two hours after it; e.g.
                        // the "6" reading arrives with time at 5:00 and writes hours 5, 6 and 7.
                        sw1.WriteLine(time.ToShortDateString() + ", " + (time.Hour) + ", " + tempStr[2]);
                        sw1.WriteLine(time.ToShortDateString() + ", " + (time.Hour + 1) + ", " + tempStr[2]);
                        sw1.WriteLine(time.ToShortDateString() + ", " + (time.Hour + 2) + ", " + tempStr[2]);

                        time = time.AddHours(3);

                        //21時点目に得られた量
                        if (tempStr[1] == "21")
                        {
                            // The "21" reading also covers hour 23, so each day gives 5 + 3×5 + 4
                            // = 24 hourly lines, and time lands on the next midnight.
                            sw1.WriteLine(time.ToShortDateString() + ", 23, " + tempStr[2]);
                            time = time.AddHours(1);
                        }

                    }

                    // Column 3 of UnryoRate.csv is the overcast share, e.g. cn 70 and cs 70 give
                    // 0.5; makeDailyAverageData reads this column back.
                    for (int i = 0; i < cn.Length; i++)
                        sw2.WriteLine((i + 1) + ", " + cn[i] + ", " + cs[i] + ", " + ((double)cn[i] / (cn[i] + cs[i])));
                }
            }
            // Second pass: writes one line per day to UnryoDay.csv, February 29 included.
            using (StreamReader sr = new StreamReader("Unryo.csv", Encoding.GetEncoding("Shift_JIS")))
            {
                //ここでUnryo.csvを一行づつ読み込む
                DateTime time = new DateTime(1981, 1, 1);
                using (StreamWriter sw1 = new StreamWriter("UnryoDay.csv", false, Encoding.GetEncoding("Shift_JIS"))) //日別の天気
                {

                    // unchanged stays true only if every reading that day equals the first one;
                    // maxCC tracks the day's maximum.
                    bool unchanged = false; //ある日の雲量が一日中変わらないか
                    // firstCC -1 only marks that no reading has been seen; the "3" reading
                    // overwrites it before any comparison.
                    int firstCC = -1;

                    int maxCC = 0;

                    string allStr;
                    while ((allStr = sr.ReadLine()) != null)
                    {

                        string[] tempStr = allStr.Split(new char[] { ',' });

                        //０時から２時の間
                        if (tempStr[1] == "3")
                        {
                            // The "3" reading starts a day: it seeds both the reference value and
                            // the maximum.
                            unchanged = true;
                            firstCC = maxCC = int.Parse(tempStr[2]);
                        }
                        else
                        {
                            if (firstCC != int.Parse(tempStr[2]))
                                unchanged = false;
                            maxCC = Math.Max(maxCC, int.Parse(tempStr[2]));
                        }

                        if (tempStr[1] == "21")
                        {
                            // Day classes: all seven readings at 10 gives 10; a maximum of 9 or
                            // less gives 0; anything else (at least one 10 but not all) gives 5.
                            // E.g. 10,10,9,10,10,10,10 has maximum 10 and is not unchanged, so the
                            // day is 5.
                            if (unchanged && firstCC == 10)
                                sw1.WriteLine(time.ToShortDateString() + ",10"); //曇りならフラグを立てる
                            else if (maxCC <= 9)
                                sw1.WriteLine(time.ToShortDateString() + ",0"); //非曇り
                            else
                                sw1.WriteLine(time.ToShortDateString() + ",5"); //過渡

                            firstCC = -1;
                            unchanged = false;
                            maxCC = 0;
                            // time advances once per "21" reading, so each day gets exactly one
                            // dated line.
                            time = time.AddDays(1);
                        }
                    }
                }
            }

            // Third pass: counts transitions between consecutive readings for each day of year.
            using (StreamReader sr = new StreamReader("Unryo.csv", Encoding.GetEncoding("Shift_JIS")))
            {
                //ここでUnryo.csvを一行づつ読み込む
                DateTime time = new DateTime(1981, 1, 1);
                using (StreamWriter sw1 = new StreamWriter("UnryoTrans.csv", false, Encoding.GetEncoding("Shift_JIS"))) //晴れ曇りの推移
                {
                    // Per the header written below, cToC counts clear→clear, cToO clear→cloudy,
                    // oToC cloudy→clear and oToO cloudy→cloudy.
                    int[] cToC = new int[365];
                    int[] cToO = new int[365];
                    int[] oToC = new int[365];
                    int[] oToO = new int[365];


                    // oldClear carries the previous reading's state from row to row.
                    bool oldClear = false;
                    int count = 0;

                    string allStr;
                    while ((allStr = sr.ReadLine()) != null)
                    {

                        string[] tempStr = allStr.Split(new char[] { ',' });

                        //２月２９日は除去
                        if (time.Month != 2 || time.Day != 29)
                        {
                            // Clear means any cloud amount other than 10.
                            bool newClear = int.Parse(tempStr[2]) == 10 ? false : true;

                            // The first reading of a day ("3" o'clock) is not counted as a
                            // transition, so the pair that would cross midnight is excluded;
                            // oldClear still carries the previous day's last value.
                            if (tempStr[1] != "3")
                            {
                                // A day has seven readings and its first one is not counted, so
                                // six transitions are counted per day.
                                if (oldClear && newClear)
                                    cToC[count]++;
                                else if (oldClear && newClear == false)
                                    cToO[count]++;
                                else if (oldClear == false && newClear)
                                    oToC[count]++;
                                else
                                    oToO[count]++;
                            }

                            if (tempStr[1] == "21")
                            {
                                // The day index moves after the last reading, so the next day's
                                // "3" reading already uses the new index.
                                count++;
                                if (count == 365)
                                    count = 0;
                            }

                            oldClear = newClear;
                        }

                        // time also advances on February 29, whose readings are not counted, so
                        // the date test stays in step with the file.
                        if (tempStr[1] == "21")
                            time = time.AddDays(1);
                    }

                    sw1.WriteLine("日付,晴れ→晴れ,晴れ→曇り,曇り→晴れ,曇り→曇り,(晴れ→晴れ)確率,(曇り→曇り)確率,不変分布（晴れ）,不変分布（曇り）");

                    for (int i = 0; i < cToC.Length; i++)
                    {
                        // prob1 is the chance of staying clear and prob2 of staying cloudy. A
                        // two-state chain's stationary shares are (1 − prob2)/(2 − prob1 − prob2)
                        // for clear and (1 − prob1)/(2 − prob1 − prob2) for cloudy; e.g. 0.8 and
                        // 0.6 give 0.667 and 0.333.
                        double prob1 = (double)cToC[i] / (cToC[i] + cToO[i]);
                        double prob2 = (double)oToO[i] / (oToC[i] + oToO[i]);
                        double prob3 = (1 - prob2) / (2 - prob1 - prob2);
                        double prob4 = (1 - prob1) / (2 - prob1 - prob2);
                        sw1.WriteLine((i + 1) + "," + cToC[i] + "," + cToO[i] + "," + oToC[i] + "," + oToO[i] + "," + prob1 + "," + prob2 + "," + prob3 + "," + prob4);
                    }
                }
            }
        }

        /// <summary>
        /// 全天日射量から大気透過率を求める関数
        /// </summary>
        static void makeAtmosTrans()
        {
            //気象データの読み込み
            DateTime time = new DateTime(1981, 1, 1, 1, 0, 0);

            Sun sun = new Sun(43, 3.5, 0, 141, 19.9, 0, 135, 0, 0);

            // The Sun is set to the first hour so that the loop starts with that day's sunrise and
            // sunset.
            sun.Update(time);
            DateTime dTime = sun.GetSunSetTime();
            DateTime uTime = sun.GetSunRiseTime();

            using (StreamWriter sw = new StreamWriter("outH_Rad.csv", false, Encoding.GetEncoding("Shift_JIS")))
            using (StreamReader sr = new StreamReader("outH.csv", Encoding.GetEncoding("Shift_JIS")))
            using (StreamReader sr2 = new StreamReader("unryoAll.csv", Encoding.GetEncoding("Shift_JIS")))
            {
                // The output header is written once; later stages skip it as their first line.
                sw.WriteLine("日付,時刻,乾球温度[C], 絶対湿度[g/kg], 水平面全天日射[W/m2],大気圏外水平面日射[W/m2], sin(太陽高度)[-], 計算成功[-], 大気透過率[-], 雲量");

                //日付と時刻は　１：００から始まり２４：００で終わる． 
                string sLine;

                // outH.csv and unryoAll.csv are read in lockstep, one row of each per hour. Both
                // carry February 29 hours, which are read but not written, so outH_Rad.csv holds
                // 365 × 24 rows per year.
                while ((sLine = sr.ReadLine()) != null)
                {
                    // Column 2 of UnryoAll.csv is the hour's cloud amount, copied to the last
                    // output column.
                    string tempCC = sr2.ReadLine().Split(new char[] { ',' })[2];

                    if (time.Month != 2 || time.Day != 29)
                    {
                        // Sunrise and sunset are recomputed only when the date moves past the day
                        // they were computed for.
                        if (dTime.Day != time.Day)
                        {
                            sun.Update(time);
                            dTime = sun.GetSunSetTime();
                            uTime = sun.GetSunRiseTime();
                        }

                        string[] temp = sLine.Split(new char[] { ',' });
                        // The radiation column is in MJ/(m²h). Dividing by 0.0036 gives W/m²,
                        // since 1 W/m² held for an hour is 0.0036 MJ/m²; e.g. 1.8 becomes 500.
                        double Kakusya = double.Parse(temp[4]) / 0.0036;

                        // Column 0 of outH.csv is the date; the hour comes from time rather than
                        // from the file.
                        sw.Write(temp[0] + "," + time.Hour + "," + temp[2] + "," + temp[3] + "," + Kakusya.ToString("F2") + ",");

                        // Only hours more than 60 minutes after sunrise and more than 60 minutes
                        // before sunset are inverted, so the sun is above the horizon. Other hours
                        // get zeros, and later stages treat a zero transmittance as "no value".
                        if (uTime.AddMinutes(60) < time && time < dTime.AddMinutes(-60))
                        {
                            sun.Update(time);
                            double sinH = Math.Sin(sun.Altitude);
                            // exRadi is the extraterrestrial radiation normal to the sun's rays;
                            // multiplied by sinH it gives the horizontal value written to the
                            // output.
                            double exRadi = sun.GetExtraterrestrialRadiation();

                            bool success;
                            double atmTrans = getATMTrans(sinH, exRadi, Kakusya, out success);

                            // success is false when getATMTrans clamped the result to 0 or 1
                            // instead of solving for it.
                            sw.WriteLine(exRadi * sinH + "," + Math.Sin(sun.Altitude) + "," + success + "," + atmTrans + ", " + tempCC);
                        }
                        else
                        {
                            // The four zeros fill the extraterrestrial, sin(altitude), success and
                            // transmittance columns.
                            sw.WriteLine("0,0,0,0," + tempCC);
                        }

                    }

                    time = time.AddHours(1);
                }
            }
        }


        /// <summary>
        /// 大気透過率を逆計算する関数
        /// 引数はsin(太陽高度)，大気圏外日射量，水平面全天日射量
        /// </summary>
        static double getATMTrans(double sinH, double exRadiation, double globalHorizontalRadiation, out bool success)
        {
            // Finds the transmittance P in [0, 1] whose modelled global horizontal radiation
            // (direct normal × sinH plus diffuse) equals the measurement.
            double dn, dff;
            success = false;

            //大気透過率が最小
            getDirectAndDiffuseRadiation(0, sinH, exRadiation, out dn, out dff);
            // At P = 0 both parts are 0, because 0 raised to a positive power is 0, so this
            // returns 0 only for a negative measurement.
            if (globalHorizontalRadiation < dn * sinH + dff)
                return 0;

            //大気透過率が最大
            getDirectAndDiffuseRadiation(1, sinH, exRadiation, out dn, out dff);
            // At P = 1 the direct part equals exRadiation and the diffuse factor (1 − 1)^2.277 is
            // 0, so the model gives exRadiation × sinH; a larger measurement is clamped to 1 with
            // success false.
            if (dn * sinH + dff < globalHorizontalRadiation)
                return 1;

            // Past both checks, the error function below is non-negative at 0 and non-positive at
            // 1, so [0, 1] brackets a root for the bisection.
            success = true;
            //成功した
            Roots.ErrorFunction function = new Roots.ErrorFunction((double atmTrans) =>
            {
                // dn and dff are captured by the lambda and overwritten on every evaluation.
                getDirectAndDiffuseRadiation(atmTrans, sinH, exRadiation, out dn, out dff);
                return globalHorizontalRadiation - (dn * sinH + dff);

            });
            // The bisection stops at a tolerance of 0.0001 in P.
            return Roots.Bisection(0, 1, 0.0001, function);
        }

        /// <summary>
        /// 直達日射と天空日射を求める関数
        /// 引数は大気透過率，sin(太陽高度)，大気圏外日射
        /// </summary>
        static void getDirectAndDiffuseRadiation(double aTransmissivity, double sinAltitude, double exRadiation,
            out double directNormalRadiation, out double diffuseHorizontalRadiation)
        {
            // The direct beam uses P raised to 1/sinH, the relative air-mass path; e.g. P 0.7 at
            // sinH 0.5 gives 0.49, so direct normal is 0.49 × exRadiation. sinAltitude must be
            // positive, or the exponent becomes infinite or negative.
            double atmTrans = Math.Pow(aTransmissivity, 1 / sinAltitude);
            directNormalRadiation = exRadiation * atmTrans;
            //散乱光の係数
            double diffuseCoef = (0.8672 + 0.7505 * sinAltitude)
                * Math.Pow(aTransmissivity, 0.421 / sinAltitude)
                * Math.Pow(1 - Math.Pow(aTransmissivity, 1 / sinAltitude), 2.277);
            // coef/(1 + coef) stays below 1, so diffuse never reaches the horizontal
            // extraterrestrial value; continuing the example, coef ≈ 0.199 gives diffuse ≈ 0.083 ×
            // exRadiation.
            diffuseHorizontalRadiation = exRadiation * sinAltitude * (diffuseCoef / (1 + diffuseCoef));
        }

        #region 大気透過率にトレンドを認めない<なし>
        /// <summary>
        /// 1年間の移動平均を求め，乾球温度・絶対湿度・大気透過率からトレンドを除去する関数
        /// </summary>
        static void removeTrend()
        {
            // Subtracts a centred one-year moving average from temperature, humidity and
            // transmittance. The window lives in ring buffers of 8761 slots, and its sums are
            // updated incrementally per row instead of being recomputed.
            using (StreamWriter sw = new StreamWriter("outH_Rad_Trend.csv", false, Encoding.GetEncoding("Shift_JIS")))
            using (StreamReader sr = new StreamReader("outH_Rad.csv", Encoding.GetEncoding("Shift_JIS")))
            {

                sr.ReadLine();

                sw.WriteLine("日付,時刻,乾球温度[C],絶対湿度[g/kg],大気透過率[-],移動平均乾球温度[C],移動平均絶対湿度[g/kg],移動平均大気透過率[-],補正後乾球温度[C],補正後絶対湿度[g/kg],補正後大気透過率[-],雲量");
                DateTime time = new DateTime(1981, 1, 1, 0, 0, 0);
                // time2 labels the window-centre row; that row is written about half a year after
                // it is read.
                DateTime time2 = time.AddHours(-(365 * 12 - 1)); //移動平均の中心となるデータ用

                string sLine;

                // Running weighted sums over the window; aspr counts the hours that have a
                // transmittance value.
                double temp = 0;
                double humi = 0;
                double atra = 0;
                double aspr = 0;

                // The 8761 slots hold 8760 hours plus one; the two end values carry half weight,
                // so the total weight is 8760.
                double[] tempF = new double[24 * 365 + 1];
                double[] humiF = new double[24 * 365 + 1];
                double[] atraF = new double[24 * 365 + 1];
                double[] asprF = new double[24 * 365 + 1];

                int[] cloud = new int[24 * 365 + 1];

                int point1 = 0;
                // point2 is 4381 slots ahead of point1 in the ring, so it holds the value written
                // 4380 rows earlier, the middle of the 8761-value window.
                int point2 = 365 * 12 + 1;
                while ((sLine = sr.ReadLine()) != null)
                {
                    string[] textLine = sLine.Split(new char[] { ',' });

                    // point0 is the previous newest slot and point3 the next-oldest; point1 still
                    // holds the oldest value until it is overwritten below.
                    int point0 = (point1 == 0) ? 24 * 365 : point1 - 1;
                    int point3 = (point1 == 24 * 365) ? 0 : point1 + 1;

                    // The oldest value leaves the window (its half weight is removed), and the
                    // next-oldest becomes the new end, so half of its weight is removed too.
                    temp -= tempF[point1] / 2;
                    humi -= humiF[point1] / 2;
                    atra -= atraF[point1] / 2;
                    aspr -= asprF[point1] / 2;
                    temp -= tempF[point3] / 2;
                    humi -= humiF[point3] / 2;
                    atra -= atraF[point3] / 2;
                    aspr -= asprF[point3] / 2;

                    // Columns 2, 3, 8 and 9 of outH_Rad.csv are temperature, humidity,
                    // transmittance and cloud amount.
                    tempF[point1] = double.Parse(textLine[2]);
                    humiF[point1] = double.Parse(textLine[3]);
                    atraF[point1] = double.Parse(textLine[8]);
                    cloud[point1] = int.Parse(textLine[9]);
                    // 1 marks an hour that has a transmittance value and 0 one without, so aspr
                    // counts them within the window.
                    asprF[point1] = (double.Parse(textLine[8]) == 0) ? 0 : 1;

                    // The new value enters at half weight, and the previous newest moves inside,
                    // gaining its second half. E.g. a constant series c leaves temp at 8760 × c
                    // once the window is full.
                    temp += tempF[point1] / 2;
                    humi += humiF[point1] / 2;
                    atra += atraF[point1] / 2;
                    aspr += asprF[point1] / 2;
                    temp += tempF[point0] / 2;
                    humi += humiF[point0] / 2;
                    atra += atraF[point0] / 2;
                    aspr += asprF[point0] / 2;

                    // Only centres dated 1982 through 1999 are written; rows read earlier have not
                    // yet filled the window.
                    if (1981 < time2.Year && time2.Year < 2000)
                    {
                        double temp2 = temp / (24 * 365);
                        double humi2 = humi / (24 * 365);
                        // aspr2 is the window mean of transmittance over hours that have a value,
                        // and atra2 is this hour's deviation from it.
                        double aspr2 = atra / aspr;
                        double atra2 = atraF[point2] - aspr2;
                        // Hours without a transmittance keep 0 in both columns, so later stages
                        // can still tell them apart.
                        if (atraF[point2] == 0)
                            aspr2 = atra2 = 0;
                        sw.WriteLine(time2.ToShortDateString() + "," + time2.Hour + "," + tempF[point2] + "," +
                            humiF[point2] + "," + atraF[point2] + "," +
                            temp2 + "," + humi2 + "," + aspr2 + "," + (tempF[point2] - temp2) + "," +
                            (humiF[point2] - humi2) + "," + atra2 + "," + cloud[point2]);
                    }

                    time2 = time2.AddHours(1);
                    // Both clocks skip February 29 because outH_Rad.csv has no such rows.
                    if (time2.Month == 2 && time2.Day == 29)
                        time2 = time2.AddDays(1);

                    time = time.AddHours(1);
                    if (time.Month == 2 && time.Day == 29)
                        time = time.AddDays(1);
                    point1++;
                    point2++;
                    // Both indexes wrap at 8761, the ring length.
                    if (point1 == 24 * 365 + 1)
                        point1 = 0;
                    if (point2 == 24 * 365 + 1)
                        point2 = 0;
                }
            }
        }
        #endregion

        #region makeDailyAverageData.時刻別・日別平均データを作る
        /// <summary>
        /// Builds hourly and daily files of the detrended values, then hourly means for each day of
        /// the year across all years. It then derives daily means of those, joined with the
        /// overcast share from UnryoRate.csv.
        /// </summary>
        static void makeDailyAverageData()
        {
            //晴れている時刻だけで日平均大気透過率を求め，時刻別・日別データを作成する
            using (StreamWriter swh = new StreamWriter("hourlyData.csv", false, Encoding.GetEncoding("Shift_JIS")))
            using (StreamWriter swd = new StreamWriter("dailyData.csv", false, Encoding.GetEncoding("Shift_JIS")))
            using (StreamReader sr = new StreamReader("outH_Rad_Trend.csv", Encoding.GetEncoding("Shift_JIS")))
            {
                sr.ReadLine();
                swh.WriteLine("日付,時刻,乾球温度[C],絶対湿度[g/kg],日平均大気透過率[-]");
                swd.WriteLine("日付,乾球温度[C],絶対湿度[g/kg],日平均大気透過率[-]");
                // The trend file's first row is dated 1982-01-01 0:00.
                DateTime time = new DateTime(1982, 1, 1, 0, 0, 0);
                double ave1 = 0;
                double ave2 = 0;
                double ave3 = 0;
                int ave4 = 0;
                string sLine;
                while ((sLine = sr.ReadLine()) != null)
                {
                    string[] row = sLine.Split(new char[] { ',' });
                    // hourlyData.csv keeps the detrended columns 8, 9 and 10 of the trend file.
                    swh.WriteLine(time.ToShortDateString() + "," + time.Hour + "," + row[8] + "," + row[9] + "," + row[10]);
                    ave1 += double.Parse(row[8]);
                    ave2 += double.Parse(row[9]);
                    ave3 += double.Parse(row[10]);
                    // ave4 counts hours that have a transmittance, and the daily transmittance
                    // averages only those; e.g. six hours summing to 0.30 give 0.05, while a day
                    // with none gives 0/0, written as NaN.
                    if (double.Parse(row[10]) != 0)
                        ave4++;
                    // A day's last hour is found by checking whether one hour later falls on
                    // another date.
                    if (time.Day != time.AddHours(1).Day)
                    {
                        swd.WriteLine(time.ToShortDateString() + "," + (ave1 / 24) + "," + (ave2 / 24) + "," + (ave3 / ave4).ToString("F2"));
                        ave3 = ave2 = ave1 = 0;
                        ave4 = 0;
                    }
                    time = time.AddHours(1);
                    if (time.Month == 2 && time.Day == 29)
                        time = time.AddDays(1);
                }
            }

            //月日時刻別の平均データ（8760個）を作成する
            using (StreamWriter sw = new StreamWriter("hourlyDataAVE.csv", false, Encoding.GetEncoding("Shift_JIS")))
            using (StreamReader sr = new StreamReader("hourlyData.csv", Encoding.GetEncoding("Shift_JIS")))
            {
                sr.ReadLine();
                DateTime time = new DateTime(1981, 1, 1, 0, 0, 0);

                //時刻毎の積算値を格納する変数
                string sLine;
                // Keys are month, day and hour ("MMddHH"); filling them from 1981, a non-leap
                // year, creates exactly 8760 keys and none for February 29.
                Dictionary<string, double> temp = new Dictionary<string, double>();
                Dictionary<string, double> humi = new Dictionary<string, double>();
                Dictionary<string, double> atra = new Dictionary<string, double>();
                for (int i = 0; i < (24 * 365); i++)
                {
                    temp[time.ToString("MMddHH")] = 0;
                    humi[time.ToString("MMddHH")] = 0;
                    atra[time.ToString("MMddHH")] = 0;
                    time = time.AddHours(1);
                }

                time = new DateTime(1982, 1, 1, 0, 0, 0);
                while ((sLine = sr.ReadLine()) != null)
                {
                    if (time.Month != 2 || time.Day != 29)
                    {
                        string[] row = sLine.Split(new char[] { ',' });
                        temp[time.ToString("MMddHH")] += double.Parse(row[2]);
                        humi[time.ToString("MMddHH")] += double.Parse(row[3]);
                        // Columns 2, 3 and 4 of hourlyData.csv are the detrended temperature,
                        // humidity and transmittance.
                        atra[time.ToString("MMddHH")] += double.Parse(row[4]);

                    }
                    time = time.AddHours(1);
                    if (time.Month == 2 && time.Day == 29) //２月２９日の処理
                        time = time.AddDays(1);
                }
                sw.WriteLine("月日,時刻,乾球温度[C],絶対湿度[g/kg],大気透過率[-]");
                // 1999 is used only as a non-leap year to walk the keys in calendar order; the
                // year is not written.
                time = new DateTime(1999, 1, 1, 0, 0, 0);
                for (int i = 0; i < (24 * 365); i++)
                {
                    string key = time.ToString("MMddHH");
                    sw.Write(time.ToString("MM/dd") + ", " + time.Hour + ",");
                    // Divides by 18, the number of years from 1982 through 1999 that removeTrend
                    // writes, so each key's sum becomes a mean.
                    sw.Write(temp[key] / 18 + ", ");
                    sw.Write(humi[key] / 18 + ", ");
                    sw.WriteLine(atra[key] / 18);
                    time = time.AddHours(1);
                }
            }

            //日別平均データ（365個）を作成する
            using (StreamWriter sw = new StreamWriter("dailyDataAVE.csv", false, Encoding.GetEncoding("Shift_JIS")))
            using (StreamReader sr1 = new StreamReader("hourlyDataAVE.csv", Encoding.GetEncoding("Shift_JIS")))
            using (StreamReader sr2 = new StreamReader("UnryoRate.csv", Encoding.GetEncoding("Shift_JIS")))
            {
                // Every 24 rows of hourlyDataAVE.csv form one day, matched to the next line of
                // UnryoRate.csv; both files list 365 days in the same order.
                sr1.ReadLine();
                int hour = 0;
                int ave4 = 0;
                double ave1 = 0;
                double ave2 = 0;
                double ave3 = 0;
                string sLine;
                while ((sLine = sr1.ReadLine()) != null)
                {
                    string[] row = sLine.Split(new char[] { ',' });
                    ave1 += double.Parse(row[2]);
                    ave2 += double.Parse(row[3]);
                    ave3 += double.Parse(row[4]);
                    // The same nonzero filter as in the first part, so the daily transmittance is
                    // a mean over hours that have a value.
                    if (double.Parse(row[4]) != 0)
                        ave4++;
                    hour++;
                    if (hour == 24)
                    {
                        // Column 3 of UnryoRate.csv is the overcast share for this day of the
                        // year.
                        String row2 = sr2.ReadLine().Split(new char[] { ',' })[3];
                        sw.Write(row[0] + ",");
                        sw.Write((ave1 / 24) + ",");
                        sw.Write((ave2 / 24) + ",");
                        sw.Write((ave3 / ave4) + ",");//晴れている時だけ含めて日平均値を求める
                        sw.WriteLine(row2); //晴曇りデータを放り込む
                        ave1 = ave2 = ave3 = 0;
                        ave4 = hour = 0;
                    }
                }
            }
        }
        #endregion

        #region makeHourlyAverageData.時刻別平均データから季節変動を除く
        /// <summary>
        /// Removes the fitted seasonal curves from the day-of-year hourly means and averages the
        /// remainder per hour of day. It also averages hourly transmittance deviations separately
        /// over overcast (10) and clear (0) days from UnryoDay.csv.
        /// </summary>
        static void makeHourlyAverageData()
        {

            double[] dailyDBTFFT;
            double[] dailyHRTFFT;
            double[] dailyRadFFT;
            double[] dailyCCFFT;
            // Expands the Fourier tables into 365 daily values per series.
            makeDailyDataWithFFT(out dailyDBTFFT, out dailyHRTFFT, out dailyRadFFT, out dailyCCFFT); //日別365データをフーリエ近似する関数

            double[] dailyDBTFFT2;
            double[] dailyHRTFFT2;
            double[] dailyRadFFT2;
            double[] dailyCCFFT2;
            // Each series becomes 8760 hourly values, one per row of hourlyDataAVE.csv.
            interpolate365Data(dailyDBTFFT, dailyHRTFFT, dailyRadFFT, dailyCCFFT, out dailyDBTFFT2, out dailyHRTFFT2, out dailyRadFFT2, out dailyCCFFT2);

            using (StreamWriter sw = new StreamWriter("hourlyDataAVE_RemoveSY.csv", false, Encoding.GetEncoding("Shift_JIS")))
            using (StreamWriter sw2 = new StreamWriter("hourlyDataAVE_RemoveSY_24.csv", false, Encoding.GetEncoding("Shift_JIS")))
            using (StreamReader sr1 = new StreamReader("hourlyDataAVE.csv", Encoding.GetEncoding("Shift_JIS")))
            using (StreamReader sr2 = new StreamReader("hourlyData.csv", Encoding.GetEncoding("Shift_JIS")))
            using (StreamReader sr3 = new StreamReader("UnryoDay.csv", Encoding.GetEncoding("Shift_JIS")))
            {
                sr1.ReadLine(); //日付 + 時刻 + 乾球 + 絶対湿度 + 大気透過率
                sw.WriteLine("日付,時刻,乾球温度,絶対湿度,大気透過率,乾球温度-S,絶対湿度-S,大気透過率-S");

                string sLine;
                int count = 0;
                double[] tempSum = new double[24];
                double[] humiSum = new double[24];
                double[] ratrSum = new double[24];
                int[] cloudFlag = new int[24];

                //時刻別平均データからフーリエ近似した季節変動を引く
                while ((sLine = sr1.ReadLine()) != null)
                {
                    // Each output line repeats the input row and appends the residual columns.
                    sw.Write(sLine + ",");
                    string[] item = sLine.Split(new char[] { ',' });
                    double temp1 = double.Parse(item[2]); //乾球
                    double temp2 = double.Parse(item[3]); //絶対湿度
                    double temp3 = double.Parse(item[4]); //大気透過率の時平均値

                    // count % 24 is the hour of day, since the file has 24 rows per day.
                    tempSum[count % 24] += (temp1 - dailyDBTFFT2[count]);
                    humiSum[count % 24] += (temp2 - dailyHRTFFT2[count]);

                    // Hours without a transmittance are left out of ratrSum, and cloudFlag counts
                    // the rest, so the later division is over hours that have a value.
                    if (temp3 != 0)
                    {
                        //近似した大気平均透過率を引き算する場所
                        ratrSum[count % 24] += (temp3 - dailyRadFFT2[count]);
                        cloudFlag[count % 24]++;
                    }
                    sw.Write((temp1 - dailyDBTFFT2[count]) + ",");
                    sw.Write((temp2 - dailyHRTFFT2[count]) + ",");

                    // Writes an empty cell when there is no transmittance.
                    if (temp3 == 0)
                        sw.Write("");
                    else
                        sw.Write(temp3 - dailyRadFFT2[count]);


                    sw.WriteLine();

                    count++;
                }

                // Second part: goes over every year of hourlyData.csv instead of the averaged
                // year.
                count = 0;
                double[] tTemp10Sum = new double[24];
                double[] tTemp0Sum = new double[24];
                int[] tTemp10Flag = new int[24];
                int[] tTemp0Flag = new int[24];

                // 1981 has no February 29, so 365 lines bring sr3 to 1982-01-01, the first date of
                // hourlyData.csv.
                for (int i = 0; i < 365; i++)
                    sr3.ReadLine(); //1981年の分を読み飛ばす

                DateTime time = new DateTime(1982, 1, 1, 0, 0, 0);
                int dayFlag = -1;
                sr2.ReadLine();

                //天気別に時刻別の大気透過率を足し合わせる
                while ((sLine = sr2.ReadLine()) != null)
                {
                    // The day's class is read once at midnight and applies to its 24 hours.
                    if (time.Hour == 0)
                        dayFlag = int.Parse(sr3.ReadLine().Split(new char[] { ',' })[1]);

                    string[] item = sLine.Split(new char[] { ',' });
                    double temp = double.Parse(item[4]);//大気透過率

                    if (temp != 0)
                    {
                        // count wraps at 8760, so the same seasonal curve serves every year.
                        temp -= dailyRadFFT2[count]; //近似した季節変動を引く

                        // Class 5 days go into neither sum.
                        if (dayFlag == 10)
                        {
                            tTemp10Sum[time.Hour] += temp;
                            tTemp10Flag[time.Hour]++;
                        }
                        else if (dayFlag == 0)
                        {
                            tTemp0Sum[time.Hour] += temp;
                            tTemp0Flag[time.Hour]++;
                        }
                    }

                    count = (count + 1) % 8760;

                    time = time.AddHours(1);
                    if (time.Month == 2 && time.Day == 29)
                    {
                        // hourlyData.csv has no February 29 rows but UnryoDay.csv does, so that
                        // line is skipped to keep the flags on the right date.
                        time = time.AddDays(1);
                        sr3.ReadLine(); //2月29日を読み飛ばす
                    }
                }

                // Turns sums into means; an hour with no samples stays 0.
                for (int j = 0; j < 24; j++)
                {
                    if (cloudFlag[j] != 0)
                        ratrSum[j] /= cloudFlag[j];
                    if (tTemp10Flag[j] != 0)
                        tTemp10Sum[j] /= tTemp10Flag[j];
                    if (tTemp0Flag[j] != 0)
                        tTemp0Sum[j] /= tTemp0Flag[j];
                }


                sw2.WriteLine("時刻,乾球温度,絶対湿度,大気透過率,大気透過率（雲量10）,大気透過率（雲量9未満）");

                for (int j = 0; j < 24; j++)
                {
                    sw2.Write(j + ",");
                    // tempSum and humiSum got one value per day for each hour, so dividing by 365
                    // gives the mean.
                    sw2.Write(tempSum[j] / 365 + ",");
                    sw2.Write(humiSum[j] / 365 + ",");
                    sw2.Write(ratrSum[j] + ",");
                    sw2.Write(tTemp10Sum[j] + ",");
                    sw2.WriteLine(tTemp0Sum[j]);

                }
            }
        }
        #endregion

        #region makeDailyDataWithFFT.fft365を求める
        /// <summary>
        /// Expands fixed Fourier coefficients into 365 daily values for five series. Rows come in
        /// pairs per series, cosine then sine, and column k is harmonic k, so value[t] = Σ
        /// K[2s][k]·cos(2πkt/365) − K[2s+1][k]·sin(2πkt/365).
        /// </summary>
        static void makeDailyDataWithFFT(out double[] dbt, out double[] hrt, out double[] rad, out double[] cc)
        {
            //定数
            double[][] K1;

            //札幌
            K1 = new double[10][]
            {
                new double[5] {0.0136,  -11.5445, -0.7236,   0.5122, -0.2416},
                new double[5] {0.0000,  5.3594, -0.4775,   0.5302, -0.2817},
                new double[5] {0.0070,  -4.3882,  0.5599,   0.2440, -0.2687},
                new double[5] {0.0000,  2.3810, -1.3414,   0.4957, -0.1201},
                new double[5] {0.0146, 0.0967, -0.0072, -0.0008, 0.0109},
                new double[5] {0.0000, 0.0038,  0.0028, -0.0116, 0.0003},
                new double[5] {0.7343, -0.0526, -0.0393,  0.0037, 0.0138},
                new double[5] {0.0000, 0.0256,  0.0114, -0.0118, -0.0041},
                new double[5] {0.7694, -0.0497,  0.0083,  0.0141, 0.0022},
                new double[5] {0.0000, -0.0067, -0.0044,  0.0022, 0.0001},
            };


            // At t = 0 every cosine is 1 and every sine 0, so dbt[0] is the sum of row 0: 0.0136 −
            // 11.5445 − 0.7236 + 0.5122 − 0.2416 ≈ −11.984.
            dbt = new double[365];
            hrt = new double[365];
            rad = new double[365];
            cc = new double[365];
            // stay is used only inside this method, to compute the final cc.
            double[] stay = new double[365];


            for (int k = 0; k < K1[0].Length; k++)
            {
                // F is harmonic k's angular step per day; k = 0 gives the constant term.
                double F = 2 * Math.PI * k / 365;

                for (int t = 0; t < 365; t++)
                {
                    double ctemp = Math.Cos(F * t);
                    double stemp = Math.Sin(F * t);

                    dbt[t] += (K1[0][k] * ctemp - K1[1][k] * stemp);
                    hrt[t] += (K1[2][k] * ctemp - K1[3][k] * stemp);
                    rad[t] += (K1[4][k] * ctemp - K1[5][k] * stemp);
                    // After the loop, cc is replaced by (1 − stay)/(2 − stay − cc). This has the
                    // form of prob3 in checkCloud, with stay in place of the cloudy-stay
                    // probability and the fitted cc in place of the clear-stay probability.
                    stay[t] += (K1[6][k] * ctemp - K1[7][k] * stemp);
                    cc[t] += (K1[8][k] * ctemp - K1[9][k] * stemp);
                }
            }

            //推移確率から不変分布を求める
            for (int t = 0; t < 365; t++)
                cc[t] = (1 - stay[t]) / (2 - stay[t] - cc[t]);
        }
        #endregion

        #region makeHourlyDataWithFFT.fft24を求める
        /// <summary>
        /// 時刻別平均データのフーリエ近似を求める関数
        /// </summary>
        static void makeHourlyDataWithFFT(out double[] dbt, out double[] hrt, out double[] rad, out double[] cc10, out double[] cc00)
        {

            // Performs the same expansion as makeDailyDataWithFFT over the 24 hours of a day with
            // harmonics 0 to 3; the last two series are transmittance curves for overcast and
            // clear days.
            double[][] K1;

            //札幌
            K1 = new double[10][]
            {
                new double[4] {0.0000, -2.0102, 0.6600,  -0.0203},//dbt
                new double[4] {0.0000, 1.2000, -0.0492,  -0.1270},//dbt
                new double[4] {0.0000, -0.1166, 0.0264,   0.0067},//hrt
                new double[4] {0.0000, 0.1300, 0.0315,  -0.0058},//hrt
                new double[4] {0.1537, 0.2220, 0.0145,   0.0137},//rad
                new double[4] {0.0000, 0.0231, 0.0127,  -0.0153},//rad
                new double[4] {0.0772, 0.4520, 0.0662,  -0.0249},//ratr cc10
                new double[4] {0.0000, 0.0431, 0.0163,  -0.0144},//ratr cc10
                new double[4] {0.3787, 0.2029, 0.0115,   0.0138},//ratr cc00
                new double[4] {0.0000, 0.0036, 0.0034,  -0.0043}//ratr cc00
            };

            // At t = 0, rad[0] is 0.1537 + 0.2220 + 0.0145 + 0.0137 = 0.4039.
            dbt = new double[24];
            hrt = new double[24];
            rad = new double[24];
            cc10 = new double[24];
            cc00 = new double[24];


            for (int k = 0; k < K1[0].Length; k++)
            {
                // F is harmonic k's angular step per hour.
                double F = 2 * Math.PI * k / 24;
                for (int t = 0; t < 24; t++)
                {
                    double ctemp = Math.Cos(F * t);
                    double stemp = Math.Sin(F * t);

                    dbt[t] += (K1[0][k] * ctemp - K1[1][k] * stemp);
                    hrt[t] += (K1[2][k] * ctemp - K1[3][k] * stemp);
                    rad[t] += (K1[4][k] * ctemp - K1[5][k] * stemp);
                    cc10[t] += (K1[6][k] * ctemp - K1[7][k] * stemp);
                    cc00[t] += (K1[8][k] * ctemp - K1[9][k] * stemp);
                }
            }
        }
        #endregion

        /// <summary>
        /// 365データをスプライン補間する関数
        /// </summary>
        static void interpolate365Data(double[] dbt365, double[] hrt365, double[] rad365, double[] cc365,
            out double[] dbt, out double[] hrt, out double[] rad, out double[] cc)
        {
            // Spline-interpolates daily values to hourly ones. Knot i sits at hour 24i − 12, so
            // day d (knot d + 1) falls at its midday hour 24d + 12, and the curve is sampled at
            // hours 0 to 24·count − 1.
            int count = dbt365.Length;
            double[] TemP = new double[count + 2];
            double[] HumP = new double[count + 2];
            double[] RadP = new double[count + 2];
            double[] CloP = new double[count + 2];
            dbt365.CopyTo(TemP, 1);
            hrt365.CopyTo(HumP, 1);
            rad365.CopyTo(RadP, 1);
            cc365.CopyTo(CloP, 1);
            // A copy of the first day at the end and of the last day at the front makes the year
            // wrap, so the first and last days have knots on both sides; e.g. for 365 days X runs
            // from −12 to 8772 and the samples from 0 to 8759.
            TemP[count + 1] = TemP[1];
            HumP[count + 1] = HumP[1];
            RadP[count + 1] = RadP[1];
            CloP[count + 1] = CloP[1];
            TemP[0] = TemP[count];
            HumP[0] = HumP[count];
            RadP[0] = RadP[count];
            CloP[0] = CloP[count];
            double[] X = new double[count + 2];
            double[] PlotX = new double[count * 24];
            for (int i = 0; i < X.Length; i++) { X[i] = -12 + (24 * i); }
            for (int i = 0; i < PlotX.Length; i++) { PlotX[i] = (i); }

            // The spline parameters are computed once per series and passed to Interpolate along
            // with the same knots.
            double[] Z_DBT = CubicSpline.GetParameters(X, TemP);
            double[] Z_HRT = CubicSpline.GetParameters(X, HumP);
            double[] Z_RAD = CubicSpline.GetParameters(X, RadP);
            double[] Z_CC = CubicSpline.GetParameters(X, CloP);

            dbt = CubicSpline.Interpolate(X, TemP, Z_DBT, PlotX);
            hrt = CubicSpline.Interpolate(X, HumP, Z_HRT, PlotX);
            rad = CubicSpline.Interpolate(X, RadP, Z_RAD, PlotX);
            cc = CubicSpline.Interpolate(X, CloP, Z_CC, PlotX);
        }

        #region makeSwingCoefficient．外気乾球温度・外気絶対湿度・大気透過率の軸のシフト値・日較差比を求める
        /// <summary>
        /// For each day, writes the mean transmittance deviation from the seasonal plus blended
        /// diurnal model and the shifts of temperature and humidity from their diurnal curves. It
        /// also writes each day's range divided by a fixed reference range.
        /// </summary>
        static void makeSwingCoefficient()
        {
            double dayDifferenceOfDBT;
            double dayDifferenceOfHRT;

            // These divisors turn each day's max − min into a ratio of a fixed reference.
            dayDifferenceOfDBT = 5.084;
            dayDifferenceOfHRT = 0.364;

            double[] dailyDBTFFT;
            double[] dailyHRTFFT;
            double[] dailyRadFFT;
            double[] dailyCCFFT;
            makeDailyDataWithFFT(out dailyDBTFFT, out dailyHRTFFT, out dailyRadFFT, out dailyCCFFT);

            double[] dailyDBTFFT2;
            double[] dailyHRTFFT2;
            double[] dailyRadFFT2;
            double[] dailyCCFFT2;
            interpolate365Data(dailyDBTFFT, dailyHRTFFT, dailyRadFFT, dailyCCFFT,
                out dailyDBTFFT2, out dailyHRTFFT2, out dailyRadFFT2, out dailyCCFFT2);

            double[] hourDBT, hourHRT;
            double[] hourRad, hourCC10, hourCC00;
            makeHourlyDataWithFFT(out hourDBT, out hourHRT, out hourRad, out hourCC10, out hourCC00);

            using (StreamWriter sw = new StreamWriter("swingCoef.csv", false, Encoding.GetEncoding("Shift_JIS")))
            using (StreamReader sr = new StreamReader("outH_Rad_Trend.csv", Encoding.GetEncoding("Shift_JIS")))
            {
                sr.ReadLine();
                sw.WriteLine("日付,平均大気透過率,乾球温度シフト,日較差比,絶対湿度シフト,日較絶対湿度差比,");
                string sLine;
                DateTime time = new DateTime(1982, 1, 1, 0, 0, 0);
                int count = 0;
                double tempShift = 0.0;
                double minTemp = 999.0;
                double maxTemp = -999.0;
                double humiShift = 0.0;
                double minHumi = 999.0;
                double maxHumi = -999.0;
                double ratrSum = 0;
                int ratrCount = 0;

                while ((sLine = sr.ReadLine()) != null)
                {
                    string[] row = sLine.Split(new char[] { ',' });
                    // Detrended value minus the seasonal curve at this hour of the year.
                    double temp = double.Parse(row[8]) - dailyDBTFFT2[count];
                    double humi = double.Parse(row[9]) - dailyHRTFFT2[count];
                    // Subtracting the fitted diurnal curve leaves the day's offset; its 24-hour
                    // mean is written as the shift.
                    tempShift += (temp - hourDBT[count % 24]);
                    humiShift += (humi - hourHRT[count % 24]);

                    double ratr = double.Parse(row[10]);

                    if (ratr != 0)
                    {
                        //雲量別の時刻変動を晴れの確率で重み付けする
                        double ccRad = dailyCCFFT2[count] * hourCC10[time.Hour] + (1 - dailyCCFFT2[count]) * hourCC00[time.Hour];
                        if (int.Parse(row[11]) == 10)
                            ratrSum += ratr - (dailyRadFFT2[count] + ccRad);
                        else
                            ratrSum += ratr - (dailyRadFFT2[count] + ccRad);
                        ratrCount++;
                    }



                    // Tracks the range of the day's 24 values; the 999 and −999 starting values
                    // are replaced by the first value.
                    if (temp < minTemp)
                        minTemp = temp;
                    if (maxTemp < temp)
                        maxTemp = temp;
                    if (humi < minHumi)
                        minHumi = humi;
                    if (maxHumi < humi)
                        maxHumi = humi;

                    // Hour 23 closes the day; the sums and extremes are reset for the next day.
                    if (time.Hour == 23)
                    {
                        sw.Write(time.ToShortDateString() + ",");
                        // Mean over hours that have a transmittance; a day with none gives 0/0,
                        // which is NaN.
                        sw.Write((ratrSum / ratrCount) + ",");
                        sw.Write((tempShift / 24) + ",");
                        sw.Write((maxTemp - minTemp) / dayDifferenceOfDBT + ",");
                        sw.Write((humiShift / 24) + ",");

                        sw.Write((maxHumi - minHumi) / dayDifferenceOfHRT);

                        sw.WriteLine();
                        tempShift = 0;
                        humiShift = 0;
                        minTemp = 999;
                        maxTemp = -999;
                        minHumi = 999;
                        maxHumi = -999;
                        ratrSum = 0;
                        ratrCount = 0;
                    }
                    // count wraps every 8760 hours, reusing the seasonal curve for every year.
                    count = (count + 1) % 8760;
                    time = time.AddHours(1);
                    if (time.Month == 2 && time.Day == 29)
                    {
                        time = time.AddDays(1);
                    }

                }
            }
        }
        #endregion

        #region removeRandom.季節変動・日変動を除いた乱数成分を求める
        static void removeRandom()
        {
            //日平均大気透過率の残差に対する係数
            double dbtShift = 0.723;
            // Coefficients applied to each day's mean transmittance residual r: the daily mean
            // moves by r × shift, and the diurnal curve is scaled by swing × r + swingBase. E.g. r
            // = 0.05 moves temperature by 0.036 and scales its swing by 1.410, while humidity's
            // scale stays 1.
            double dbtSwing = 1.346;
            double dbtSwingBase = 1.343;
            double hrtShift = -2.034;
            double hrtSwing = 0;
            double hrtSwingBase = 1;

            double[] dailyDBTFFT;
            double[] dailyHRTFFT;
            double[] dailyRadFFT;
            double[] dailyCCFFT;
            makeDailyDataWithFFT(out dailyDBTFFT, out dailyHRTFFT, out dailyRadFFT, out dailyCCFFT);

            double[] hourDBT, hourHRT;
            double[] hourRad, hourCC10, hourCC00;
            makeHourlyDataWithFFT(out hourDBT, out hourHRT, out hourRad, out hourCC10, out hourCC00);

            double[] dailyDBTFFT2;
            double[] dailyHRTFFT2;
            double[] dailyRadFFT2;
            double[] dailyCCFFT2;
            interpolate365Data(dailyDBTFFT, dailyHRTFFT, dailyRadFFT, dailyCCFFT,
                out dailyDBTFFT2, out dailyHRTFFT2, out dailyRadFFT2, out dailyCCFFT2);

            //日毎の大気透過率の残差平均を求める
            List<double> dailyRatr = new List<double>();
            // First part: one mean transmittance residual per day of the trend file, measured
            // against the radiation curve plus the blended diurnal curve.
            using (StreamReader sr = new StreamReader("outH_Rad_Trend.csv", Encoding.GetEncoding("Shift_JIS")))
            {
                sr.ReadLine();
                DateTime time = new DateTime(1982, 1, 1, 0, 0, 0);
                double ratrSum = 0;
                int ratrCount = 0;
                int count = 0;
                string sLine;
                while ((sLine = sr.ReadLine()) != null)
                {
                    string[] row = sLine.Split(new char[] { ',' });
                    double ratr = double.Parse(row[10]);
                    if (ratr != 0)
                    {
                        double ccRad = dailyCCFFT2[count] * hourCC10[time.Hour] + (1 - dailyCCFFT2[count]) * hourCC00[time.Hour];
                        // The seasonal term here is the daily curve indexed by day of year, count
                        // / 24, not the hourly-interpolated one.
                        ratrSum += ratr - (dailyRadFFT[count / 24] + ccRad);
                        ratrCount++;
                    }
                    if (time.Hour == 23)
                    {
                        // A day with no transmittance hours adds 0/0, i.e. NaN, to the list.
                        dailyRatr.Add(ratrSum / ratrCount);
                        ratrSum = 0;
                        ratrCount = 0;
                    }
                    count = (count + 1) % 8760;
                    time = time.AddHours(1);
                    if (time.Month == 2 && time.Day == 29)
                        time = time.AddDays(1);
                }
            }

            //大気透過率の残差で日平均値をずらす
            double[] ratrRes = dailyRatr.ToArray();
            // These arrays cover every day in the file, not one year; i % 365 maps each day to its
            // day of the year.
            double[] dbtDaily = new double[ratrRes.Length];
            double[] hrtDaily = new double[ratrRes.Length];
            double[] radDaily = new double[ratrRes.Length];
            double[] ccDaily = new double[ratrRes.Length];
            for (int i = 0; i < ratrRes.Length; i++)
            {
                dbtDaily[i] = dailyDBTFFT[i % 365] + ratrRes[i] * dbtShift;
                hrtDaily[i] = dailyHRTFFT[i % 365] + ratrRes[i] * hrtShift;
                radDaily[i] = dailyRadFFT[i % 365];
                ccDaily[i] = dailyCCFFT[i % 365];
            }
            // interpolate365Data works for any length, so this yields hourly values for all days
            // and reassigns the single-year outputs.
            interpolate365Data(dbtDaily, hrtDaily, radDaily, ccDaily,
                out dailyDBTFFT2, out dailyHRTFFT2, out dailyRadFFT2, out dailyCCFFT2);

            //日較差を大気透過率の残差に応じて加える
            for (int i = 0; i < dailyDBTFFT2.Length; i++)
            {
                // Hour i of the whole series belongs to day i / 24 at hour i % 24.
                int day = i / 24;
                int hour = i % 24;
                dailyDBTFFT2[i] += hourDBT[hour] * (dbtSwing * ratrRes[day] + dbtSwingBase);
                dailyHRTFFT2[i] += hourHRT[hour] * (hrtSwing * ratrRes[day] + hrtSwingBase);
            }

            //時刻別の乱数成分を書き出す
            using (StreamWriter sw = new StreamWriter("random.csv", false, Encoding.GetEncoding("Shift_JIS")))
            using (StreamReader sr = new StreamReader("outH_Rad_Trend.csv", Encoding.GetEncoding("Shift_JIS")))
            {
                sr.ReadLine();
                sw.WriteLine("日付,時刻,乾球温度,絶対湿度,大気透過率,乾球温度S(t),絶対湿度S(t),大気透過率S(t),乾球温度I(t),絶対湿度I(t),大気透過率I(t)1,大気透過率I(t)2");
                // count is not wrapped here because it indexes the multi-year arrays built above.
                int count = 0;
                DateTime time = new DateTime(1982, 1, 1, 0, 0, 0);
                string sLine;
                while ((sLine = sr.ReadLine()) != null)
                {
                    string[] row = sLine.Split(new char[] { ',' });
                    double temp = double.Parse(row[8]);
                    double humi = double.Parse(row[9]);
                    double ratr = double.Parse(row[10]);
                    double ratrS1 = 0;
                    double ratrS2 = 0;
                    // Rows without a transmittance keep ratrS1 and ratrS2 at 0.
                    if (ratr != 0)
                    {
                        // ratrS1 uses the diurnal curve matching the hour's own cloud value in
                        // column 11, while ratrS2 uses the curves blended by dailyCCFFT2.
                        if (int.Parse(row[11]) == 10)
                            ratrS1 = dailyRadFFT2[count] + hourCC10[count % 24];
                        else
                            ratrS1 = dailyRadFFT2[count] + hourCC00[count % 24];
                        double ccRad = dailyCCFFT2[count] * hourCC10[time.Hour] + (1 - dailyCCFFT2[count]) * hourCC00[time.Hour];
                        ratrS2 = dailyRadFFT2[count] + ccRad;
                    }
                    sw.Write(time.ToShortDateString() + "," + time.Hour + ",");
                    sw.Write(temp + "," + humi + "," + ratr + ",");
                    sw.Write(dailyDBTFFT2[count] + "," + dailyHRTFFT2[count] + "," + ratrS1 + ",");
                    // The four I(t) columns are observed minus modelled values; columns 8, 9 and
                    // 10 are the ones selectCC, makeVARInputs and makeARResidual read.
                    sw.WriteLine((temp - dailyDBTFFT2[count]) + "," + (humi - dailyHRTFFT2[count]) + "," + (ratr - ratrS1) + "," + (ratr - ratrS2));
                    count++;
                    time = time.AddHours(1);
                    if (time.Month == 2 && time.Day == 29)
                        time = time.AddDays(1);
                }
            }

            //日別の平均値と標準偏差を書き出す
            using (StreamWriter sw = new StreamWriter("random_daily.csv", false, Encoding.GetEncoding("Shift_JIS")))
            using (StreamReader sr = new StreamReader("random.csv", Encoding.GetEncoding("Shift_JIS")))
            {
                // Second part: each day's 24 rows of random.csv reduce to one line.
                sr.ReadLine();
                sw.WriteLine("日付,乾球温度,絶対湿度,大気透過率,乾球温度I(t),絶対湿度I(t),大気透過率I(t)1,大気透過率I(t)2,乾球温度I(t)標準偏差,絶対湿度I(t)標準偏差");
                double[] dbtHour = new double[24];
                double[] hrtHour = new double[24];
                int ratrCount = 0;
                double temp = 0;
                double humi = 0;
                double ratr = 0;
                double dbtI = 0;
                double hrtI = 0;
                double ratrI1 = 0;
                double ratrI2 = 0;
                int hour = 0;
                string sLine;
                while ((sLine = sr.ReadLine()) != null)
                {
                    string[] row = sLine.Split(new char[] { ',' });
                    temp += double.Parse(row[2]);
                    humi += double.Parse(row[3]);
                    dbtI += double.Parse(row[8]);
                    dbtHour[hour] = double.Parse(row[8]);
                    hrtI += double.Parse(row[9]);
                    hrtHour[hour] = double.Parse(row[9]);
                    if (double.Parse(row[4]) != 0)
                    {
                        ratr += double.Parse(row[4]);
                        ratrI1 += double.Parse(row[10]);
                        ratrI2 += double.Parse(row[11]);
                        ratrCount++;
                    }
                    hour++;
                    if (hour == 24)
                    {
                        // The standard deviation divides by 24, the population form over the day's
                        // hours.
                        dbtI /= 24;
                        hrtI /= 24;
                        double dbtStd = 0;
                        double hrtStd = 0;
                        for (int i = 0; i < 24; i++)
                        {
                            dbtStd += (dbtHour[i] - dbtI) * (dbtHour[i] - dbtI);
                            hrtStd += (hrtHour[i] - hrtI) * (hrtHour[i] - hrtI);
                        }
                        dbtStd = Math.Sqrt(dbtStd / 24);
                        hrtStd = Math.Sqrt(hrtStd / 24);
                        sw.Write(row[0] + ",");
                        sw.Write((temp / 24) + ",");
                        sw.Write((humi / 24) + ",");
                        // Transmittance figures average only the rows with a nonzero column 4.
                        sw.Write((ratr / ratrCount) + ",");
                        sw.Write(dbtI + ",");
                        sw.Write(hrtI + ",");
                        sw.Write((ratrI1 / ratrCount) + ",");
                        sw.Write((ratrI2 / ratrCount) + ",");
                        sw.Write(dbtStd + ",");
                        sw.WriteLine(hrtStd + ",");
                        temp = humi = ratr = dbtI = hrtI = ratrI1 = ratrI2 = 0;
                        ratrCount = 0;
                        hour = 0;
                    }
                }
            }

            //日にち毎の標準偏差の平均を書き出す
            using (StreamWriter sw = new StreamWriter("random_STD.csv", false, Encoding.GetEncoding("Shift_JIS")))
            using (StreamReader sr = new StreamReader("random_daily.csv", Encoding.GetEncoding("Shift_JIS")))
            {
                // Third part: for each day of the year, averages the daily standard deviations
                // over the years left after the skip.
                sr.ReadLine();
                //最初の9年分は読み飛ばす
                for (int i = 0; i < 365 * 9; i++)
                    sr.ReadLine();
                // years counts only complete 365-day blocks; rows of a partial last block still
                // add to the sums.
                int day = 0;
                double[] dbtStd = new double[365];
                double[] hrtStd = new double[365];
                int years = 0;
                string sLine;
                while ((sLine = sr.ReadLine()) != null)
                {
                    string[] row = sLine.Split(new char[] { ',' });
                    dbtStd[day] += double.Parse(row[8]);
                    hrtStd[day] += double.Parse(row[9]);
                    day++;
                    if (day == 365)
                    {
                        day = 0;
                        years++;
                    }
                }
                sw.WriteLine("日にち,乾球温度標準偏差,絶対湿度標準偏差");
                for (int i = 0; i < 365; i++)
                    sw.WriteLine((i + 1) + "," + (dbtStd[i] / years) + "," + (hrtStd[i] / years));
            }
        }
        #endregion

        #region makeARuData.AMedasへ対応検討
        /// <summary>
        /// Turns each day's row of Unryo00And10.csv into autoregression samples: file n receives
        /// lines of a value followed by its n preceding hourly values, taken backwards from the
        /// day's last non-blank cell.
        /// </summary>
        static void makeARData_CC()
        {
            //雲量ファイルからARモデルのフィッティング用データを作成する関数
            StreamWriter[] swt = new StreamWriter[7]
            {
                new StreamWriter("ARData\\ARData_CC1.csv", false, Encoding.GetEncoding("Shift_JIS")),
                new StreamWriter("ARData\\ARData_CC2.csv", false, Encoding.GetEncoding("Shift_JIS")),
                new StreamWriter("ARData\\ARData_CC3.csv", false, Encoding.GetEncoding("Shift_JIS")),
                new StreamWriter("ARData\\ARData_CC4.csv", false, Encoding.GetEncoding("Shift_JIS")),
                new StreamWriter("ARData\\ARData_CC5.csv", false, Encoding.GetEncoding("Shift_JIS")),
                new StreamWriter("ARData\\ARData_CC6.csv", false, Encoding.GetEncoding("Shift_JIS")),
                new StreamWriter("ARData\\ARData_CC7.csv", false, Encoding.GetEncoding("Shift_JIS"))
            };
            using (StreamWriter sw1 = new StreamWriter("ARData_CC.csv", false, Encoding.GetEncoding("Shift_JIS")))
            using (StreamReader sr = new StreamReader("Unryo00And10.csv", Encoding.GetEncoding("Shift_JIS")))
            {
                string sLine;
                while ((sLine = sr.ReadLine()) != null)
                {
                    string[] texts = sLine.Split(new char[] { ',' });

                    int startFlag = 0;
                    int endFlag = 0;

                    for (int i = 1; i < texts.Length; i++)
                    {
                        // " " cells are the zero residuals that selectCC blanked, which include
                        // every hour without a transmittance, so startFlag and endFlag bound the
                        // day's non-blank run.
                        if (texts[i] != " ")
                        {
                            startFlag = i;
                            break;
                        }
                    }
                    for (int i = texts.Length - 2; 0 < i; i--)
                    {
                        if (texts[i] != " ")
                        {
                            endFlag = i;
                            break;
                        }
                    }

                    // At most seven lag orders, one per writer, and no more than the run's length
                    // allows.
                    int mmLength = Math.Min(endFlag - startFlag, swt.Length);

                    for (int i = 1; i < mmLength + 1; i++)
                    {
                        StreamWriter sw = swt[i - 1];
                        // Lag order i gets mmLength − i + 1 samples, ending at endFlag, endFlag −
                        // 1 and so on; e.g. with mmLength 7, order 1 gets 7 pairs and order 7 gets
                        // one line of 8 values.
                        for (int j = 0; j < mmLength - i + 1; j++)
                        {
                            // k = 0 is the target and k = 1..i are its predecessors; the earliest
                            // index used is endFlag − mmLength, which is never before startFlag.
                            for (int k = 0; k <= i; k++)
                            {
                                if (k == 0)
                                    sw.Write(texts[endFlag - j - k]);
                                else
                                    sw.Write(("," + texts[endFlag - j - k]));
                            }
                            sw.WriteLine();
                        }
                    }
                }
            }
            // The seven writers are not in using blocks, so they are closed here to flush their
            // files.
            for (int i = 0; i < swt.Length; i++)
                swt[i].Close();
        }
        #endregion

        #region makeARModel.日射
        /// <summary>
        /// Reads the autoregression samples of one lag order and passes the targets and lag columns
        /// to LinearAlgebra.LeastSquareFit.
        /// </summary>
        static void makeARModel_CC()
        {
            //makeARData_CC関数で作成したファイルからARモデルを求める関数
            StreamReader[] sr = new StreamReader[7]
            {
                new StreamReader("ARData\\ARData_CC1.csv", Encoding.GetEncoding("Shift_JIS")),
                new StreamReader("ARData\\ARData_CC2.csv", Encoding.GetEncoding("Shift_JIS")),
                new StreamReader("ARData\\ARData_CC3.csv", Encoding.GetEncoding("Shift_JIS")),
                new StreamReader("ARData\\ARData_CC4.csv", Encoding.GetEncoding("Shift_JIS")),
                new StreamReader("ARData\\ARData_CC5.csv", Encoding.GetEncoding("Shift_JIS")),
                new StreamReader("ARData\\ARData_CC6.csv", Encoding.GetEncoding("Shift_JIS")),
                new StreamReader("ARData\\ARData_CC7.csv", Encoding.GetEncoding("Shift_JIS"))
            };

            using (StreamWriter sw = new StreamWriter("ARData\\Param_CC.csv", false, Encoding.GetEncoding("Shift_JIS")))
            {
                // The bounds run only i = 6, so only ARData_CC6.csv is read.
                for (int i = 6; i < 7; i++)
                {

                    List<double> ysrc = new List<double>();
                    List<double[]> xsrc = new List<double[]>();
                    string sLine;
                    while ((sLine = sr[i - 1].ReadLine()) != null)
                    {
                        string[] texts = sLine.Split(new char[] { ',' });
                        // Column 0 is the target and columns 1 to i the lags, matching
                        // makeARData_CC's layout.
                        ysrc.Add(double.Parse(texts[0]));
                        double[] tempArr = new double[i];
                        for (int j = 0; j < tempArr.Length; j++)
                            tempArr[j] = double.Parse(texts[j + 1]);
                        xsrc.Add(tempArr);
                    }
                    double[] y = ysrc.ToArray();
                    double[,] x = new double[y.Length, i];
                    for (int ii = 0; ii < x.GetLength(0); ii++)
                        for (int jj = 0; jj < i; jj++)
                            x[ii, jj] = xsrc[ii][jj];

                    double param1 = 0, param2 = 0;
                    double[] param3 = LinearAlgebra.LeastSquareFit(y, x, ref param1, ref param2);
                }
            }
            // The readers are not in using blocks, so they are closed by hand.
            for (int i = 0; i < sr.Length; i++)
                sr[i].Close();
        }
        #endregion

        #region  makeVARInputs.乱数成分を標準偏差の近似値で正規化する
        static void makeVARInputs()
        {
            // Three harmonics per series over 365 days, with the same cosine/sine row pairing as
            // makeDailyDataWithFFT, give one daily curve per series for rescaling the residuals.
            double[][] K1;

            K1 = new double[4][]
            {
                new double[3] {1.5794,  0.4146, 0.0894},
                new double[3] {0.0000, -0.0883, 0.1445},
                new double[3] {0.9420, -0.3845, -0.0669},
                new double[3] {0.0000,  0.3613, -0.0884}
            };

            double[] dailyDBT = new double[365];
            double[] dailyHRT = new double[365];

            for (int k = 0; k < K1[0].Length; k++)
            {
                double F = 2 * Math.PI * k / 365;

                for (int t = 0; t < 365; t++)
                {
                    double ctemp = Math.Cos(F * t);
                    double stemp = Math.Sin(F * t);

                    dailyDBT[t] += (K1[0][k] * ctemp - K1[1][k] * stemp);
                    dailyHRT[t] += (K1[2][k] * ctemp - K1[3][k] * stemp);
                }
            }

            // Each daily curve becomes 8760 hourly values.
            dailyDBT = interpolateDailyData(dailyDBT);
            dailyHRT = interpolateDailyData(dailyHRT);

            using (StreamWriter sw = new StreamWriter("random2.csv", false, Encoding.GetEncoding("Shift_JIS")))
            using (StreamReader sr = new StreamReader("random.csv", Encoding.GetEncoding("Shift_JIS")))
            {
                sw.WriteLine("日付,時刻,乾球温度,絶対湿度,乾球温度標準偏差調整,絶対湿度標準偏差調整");
                sr.ReadLine();
                int count = 0;
                string sLine;
                while ((sLine = sr.ReadLine()) != null)
                {
                    string[] textLine = sLine.Split(new char[] { ',' });
                    // Divides the residuals in columns 8 and 9 by the curve, e.g. 1.2 over 1.5
                    // gives 0.8; count wraps every 8760 rows, so each year uses the same curve.
                    double temp1 = double.Parse(textLine[8]) / dailyDBT[count];
                    double temp2 = double.Parse(textLine[9]) / dailyHRT[count];
                    sw.WriteLine(textLine[0] + "," + textLine[1] + "," +
                                    textLine[8] + "," + textLine[9] + "," + temp1 + "," + temp2);
                    count = (count + 1) % 8760;
                }
            }
        }

        /// <summary>
        /// 日別データを時刻別に補間する関数
        /// </summary>
        /// <param name="dailyData">日別データ</param>
        /// <returns>時刻別データ</returns>
        static double[] interpolateDailyData(double[] dailyData)
        {
            // Builds the same periodic spline as interpolate365Data for a single series: knots at
            // each day's midday hour, with wrap copies at both ends.
            double[] Data = new double[dailyData.Length + 2];
            dailyData.CopyTo(Data, 1);
            // The front copy is the last day and the back copy the first day.
            Data[0] = Data[Data.Length - 2];
            Data[Data.Length - 1] = Data[1];

            double[] X = new double[dailyData.Length + 2];
            double[] PlotX = new double[dailyData.Length * 24];
            for (int i = 0; i < X.Length; i++) { X[i] = -12 + (24 * i); }
            for (int i = 0; i < PlotX.Length; i++) { PlotX[i] = i; }

            double[] Z_Data = CubicSpline.GetParameters(X, Data);

            return CubicSpline.Interpolate(X, Data, Z_Data, PlotX);
        }
        #endregion

        #region makeARResidual．AR関数をモニター
        static void makeARResidual()
        {
            // Coefficients of a joint three-lag model for the two residual series, in the order
            // used by the sums below: temperature then humidity at lag 1, then at lag 2, then at
            // lag 3.
            double[] param_DBT;
            double[] param_HRT;

            param_DBT = new double[]
            {
                1.1385,
                0.0719,
                -0.0936,
                0.008,
                -0.098,
                -0.0268
            };
            param_HRT = new double[]
            {
                0.0176,
                1.0087,
                0.0233,
                -0.0456,
                -0.0274,
                -0.0089
            };


            using (StreamWriter sw1 = new StreamWriter("randomRemainDBT.csv", false, Encoding.GetEncoding("Shift_JIS")))
            using (StreamWriter sw2 = new StreamWriter("randomRemainHRT.csv", false, Encoding.GetEncoding("Shift_JIS")))
            using (StreamReader sr = new StreamReader("random.csv", Encoding.GetEncoding("Shift_JIS")))
            {
                sr.ReadLine();
                for (int i = 0; i < 78837; i++)
                    sr.ReadLine();

                double[] DbT = new double[78843];
                double[] HrT = new double[78843];

                int count = 0;
                string sLine;
                while ((sLine = sr.ReadLine()) != null)
                {
                    string[] row = sLine.Split(new char[] { ',' });
                    // Rows after the skipped block fill the arrays from index 0.
                    DbT[count] = double.Parse(row[8]);
                    HrT[count] = double.Parse(row[9]);
                    count++;
                }

                // Runs from the end backwards so each step still sees raw values at i − 1 to i −
                // 3; a forward pass would feed replaced residuals into later predictions. HrT[i]
                // reads DbT only at earlier indices, which are still raw, and indices 0 to 2 stay
                // raw.
                for (int i = DbT.Length - 1; 2 < i; i--)
                {
                    DbT[i] -= (DbT[i - 1] * param_DBT[0] + HrT[i - 1] * param_DBT[1] +
                        DbT[i - 2] * param_DBT[2] + HrT[i - 2] * param_DBT[3] +
                        DbT[i - 3] * param_DBT[4] + HrT[i - 3] * param_DBT[5]);
                    HrT[i] -= (DbT[i - 1] * param_HRT[0] + HrT[i - 1] * param_HRT[1] +
                        DbT[i - 2] * param_HRT[2] + HrT[i - 2] * param_HRT[3] +
                        DbT[i - 3] * param_HRT[4] + HrT[i - 3] * param_HRT[5]);
                }

                for (int i = 0; i < 365; i++)
                {
                    sw1.Write(i + ",");
                    sw2.Write(i + ",");
                    for (int j = 0; j < 9; j++)
                    {
                        for (int k = 0; k < 24; k++)
                        {
                            // Day i of year j at hour k; the offset 3 skips the three raw values
                            // at the start, e.g. i = 0, j = 1, k = 0 reads index 8763. Each output
                            // line holds one day of the year with 9 × 24 values.
                            sw1.Write(DbT[j * 8760 + i * 24 + k + 3] + ",");
                            sw2.Write(HrT[j * 8760 + i * 24 + k + 3] + ",");
                        }
                    }
                    sw1.WriteLine();
                    sw2.WriteLine();
                }
            }
        }
        #endregion

        #region test.乱数気象データの検証
        static void test()
        {
            // Generates synthetic hourly weather with RandomWeather and writes it in the layout of
            // outH_Rad.csv, with transmittance inverted the same way. It also writes daily cloud
            // classes to UnryoDay2.csv for comparison with the observed files.
            DateTime time = new DateTime(1981, 1, 1, 0, 0, 0);

            //気象データの読み込み
            Sun sun = new Sun(43, 3.5, 0, 141, 19.9, 0, 135, 0, 0);

            double[] Temp, Humi, Radi;
            bool[] cc; //雲推定用ファイル
            RandomWeather.MakeWeather(DateTime.Now.Millisecond, RandomWeather.Location.Sapporo, 20, out Temp, out Humi, out Radi, out cc);

            using (StreamWriter swd = new StreamWriter("TestResult.csv", false, Encoding.GetEncoding("Shift_JIS")))
            using (StreamWriter sw2 = new StreamWriter("UnryoDay2.csv", false, Encoding.GetEncoding("Shift_JIS")))
            {
                swd.WriteLine("日付,時刻,乾球温度[C], 絶対湿度[g/kg], 水平面全天日射[W/m2],大気圏外水平面日射[W/m2], sin(太陽高度)[-], 計算成功[-], 大気透過率[-], 雲量");

                sun.Update(time);
                DateTime dTime = sun.GetSunSetTime();
                DateTime uTime = sun.GetSunRiseTime();

                for (int i = 0; i < Temp.Length; i++)
                {
                    // At the first hour of each day, the 24 clear flags decide the class: all
                    // clear gives 0, none clear gives 10 and mixed gives 5, the codes used in
                    // UnryoDay.csv.
                    if (i % 24 == 0)
                    {
                        bool unchanged = true;
                        bool firstClear = cc[i];
                        // cc[i + j] reads up to 23 hours ahead, so cc must hold whole days.
                        for (int j = 1; j < 24; j++)
                        {
                            if (firstClear != cc[i + j])
                                unchanged = false;
                        }
                        int dayCC;

                        if (unchanged == false)
                            dayCC = 5;
                        else
                        {
                            if (firstClear)
                                dayCC = 0;
                            else
                                dayCC = 10;
                        }
                        sw2.WriteLine(time.ToShortDateString() + "," + dayCC);
                    }


                    if (dTime.Day != time.Day)
                    {
                        sun.Update(time);
                        dTime = sun.GetSunSetTime();
                        uTime = sun.GetSunRiseTime();
                    }
                    // Radi goes straight to getATMTrans, so it is in W/m² here, not in the MJ of
                    // outH.csv.
                    swd.Write(time.ToShortDateString() + "," + time.Hour + "," + Temp[i] + "," + Humi[i] + "," + Radi[i] + ",");

                    if (uTime.AddMinutes(60) < time && time < dTime.AddMinutes(-60))
                    {
                        sun.Update(time);
                        double sinH = Math.Sin(sun.Altitude);
                        double exRadi = sun.GetExtraterrestrialRadiation();

                        bool success;
                        double atmTrans = getATMTrans(sinH, exRadi, Radi[i], out success);

                        swd.Write(exRadi * sinH + "," + Math.Sin(sun.Altitude) + "," + success + "," + atmTrans + ", ");

                    }
                    else
                    {
                        swd.Write("0,0,0,0,");
                    }

                    int hourCC;
                    // An hour's clear flag becomes cloud 0; otherwise the hour gets 10.
                    if (cc[i])
                        hourCC = 0;
                    else
                        hourCC = 10;
                    swd.WriteLine(hourCC);

                    time = time.AddHours(1);
                    // The generated arrays have no February 29 hours. A class 0 line is written
                    // for that date so UnryoDay2.csv keeps one line per calendar day, and time
                    // skips the day.
                    if (time.Month == 2 && time.Day == 29)
                    {
                        sw2.WriteLine(time.ToShortDateString() + ",0");
                        time = time.AddDays(1);
                    }
                }
            }
        }
        #endregion

        #region makeSampleData.外気気温・湿度・日射データの作成
        /// <summary>
        /// 乱数気象データから年毎のサンプルデータを作成する関数
        /// </summary>
        static void makeSampleData()
        {
            // Splits synthetic hourly weather into the yearly files convertAMEDAS reads: a header
            // row, then per day a date, 24 hourly values and a daily figure.
            double[] Temp;
            double[] Humi;
            double[] Radi;
            bool[] cc; //雲推定用ファイル

            RandomWeather.MakeWeather(0, RandomWeather.Location.Tokyo, 21, out Temp, out Humi, out Radi, out cc);

            DateTime time = new DateTime(1981, 1, 1, 0, 0, 0);
            // The writers are swapped every January 1 rather than held in using blocks, so they
            // are closed by hand.
            StreamWriter sw1 = null;
            StreamWriter sw2 = null;
            StreamWriter sw3 = null;
            int count = 0;
            while (true)
            {
                // Generation covers 1981–2000; the generated arrays hold no Feb 29, so a Feb 29
                // row repeats Feb 28's 24 values and count runs over 24 values per other day.
                if (time.Year == 2001)
                    break;

                //年が変わったらファイルを作り直す
                if (time.Month == 1 && time.Day == 1 && time.Hour == 0)
                {
                    // Closes the previous year's files before opening the new ones.
                    if (sw2 != null)
                        sw2.Close();
                    if (sw1 != null)
                        sw1.Close();
                    if (sw3 != null)
                        sw3.Close();

                    sw2 = new StreamWriter("data\\" + time.Year + "T.CSV", false, Encoding.GetEncoding("Shift_JIS"));
                    sw1 = new StreamWriter("data\\" + time.Year + "i.CSV", false, Encoding.GetEncoding("Shift_JIS"));
                    sw3 = new StreamWriter("data\\" + time.Year + "x.CSV", false, Encoding.GetEncoding("Shift_JIS"));

                    // The header cells carry the units; convertAMEDAS skips this first line.
                    sw2.Write("[℃]");
                    sw1.Write("[MJ/(m2h)]");
                    sw3.Write("[g/kg']");

                    for (int i = 0; i < 24; i++)
                    {
                        sw2.Write("," + i);
                        sw1.Write("," + i);
                        sw3.Write("," + i);
                    }

                    sw2.WriteLine(",Daily Mean");
                    sw1.WriteLine(",Daily Amount");
                    sw3.WriteLine(",Daily Mean");
                }

                sw2.Write(time.ToShortDateString());
                sw1.Write(time.ToShortDateString());
                sw3.Write(time.ToShortDateString());

                double sumTemp = 0;
                double sumRadi = 0;
                double sumHumi = 0;
                if (time.Month == 2 && time.Day == 29)
                    count -= 24;
                for (int j = 0; j < 24; j++)
                {
                    sw2.Write("," + Temp[count].ToString("F1"));
                    // W/m² × 0.0036 gives MJ/(m²h), the unit in the radiation file's header; e.g.
                    // 500 becomes 1.80.
                    sw1.Write("," + (Radi[count] * 0.0036).ToString("F2"));
                    sw3.Write("," + Humi[count].ToString("F1"));
                    sumTemp += Temp[count];
                    sumRadi += Radi[count];
                    sumHumi += Humi[count];
                    count++;

                }

                sw2.WriteLine("," + (sumTemp / 24).ToString("F1"));
                // The radiation daily figure is the sum of the hourly values in MJ, while
                // temperature and humidity get means, matching the "Daily Amount" and "Daily Mean"
                // headers.
                sw1.WriteLine("," + (sumRadi * 0.0036).ToString("F2"));
                sw3.WriteLine("," + (sumHumi / 24).ToString("F1"));

                time = time.AddDays(1);
            }
            // Closes the year-2000 files, still open when the loop breaks.
            sw2.Close();
            sw1.Close();
            sw3.Close();
        }
        #endregion
    }
}
