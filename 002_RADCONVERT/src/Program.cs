/*
 * Builds a statistical weather model from hourly observations through a chain of steps that pass
 * data only through CSV files in the working directory, all read and written as Shift_JIS.
 * Three-hourly cloud readings (Unryo.csv) become hourly and daily cloud labels and clear/cloudy
 * transition rates. Hourly records (outH.csv) gain an atmospheric transmissivity solved from
 * global radiation, and then a one-year moving average is removed from them. Fitted Fourier series
 * and cubic splines give a smooth seasonal and daily base, and the residuals from that base feed
 * autoregressive fits. Each step needs the files written by the steps before it; Main runs
 * removeRandom and then test, which puts generated weather through the same transmissivity solve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.IO;

using Popolo.Weather;
using Popolo.Numerics;

namespace RAD_CONVERT
{
    /// <summary>
    /// Every writer below opens with append set to false, so each step overwrites its output files
    /// on each run; all file names are relative, so the working directory decides where they are
    /// read and written.
    /// </summary>
    class Program
    {
        // 場所を表す列挙型
        private enum Location
        {
            Tokyo,      
            Osaka,      
            Fukuoka,    
            Sapporo,    
            Sendai,     
            Naha        
        }

        //----------------------------------------------
        // 場所リスト
        //----------------------------------------------

        // 場所
        private const Location LOCATION = Location.Sapporo;
     
        static void Main(string[] args)
        {
            // Shift_JIS is not built into .NET Core, so registering the code-pages provider must
            // come first; without it every later Encoding.GetEncoding("Shift_JIS") call throws.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // removeRandom reads outH_Rad_Trend.csv and writes random.csv, random_daily.csv and
            // random_STD.csv; test then generates its own weather and does not read those files.
            removeRandom();
            test();
        }


        /// <summary>
        /// 日雲量（10と0）ごとに大気透過率の残差を時刻別に書き出す．
        /// </summary>
        private static void selectCC()
        {
            // Splits the hourly transmissivity residuals of random.csv by the daily cloud label in
            // UnryoDay.csv: days labelled 10 go to Unryo10.csv, days labelled 0 go to Unryo00.csv,
            // both go to Unryo00And10.csv, and days labelled 5 are dropped. Each written row is
            // the date followed by 24 residual cells.
            using (StreamWriter swCC10 = new StreamWriter("Unryo10.csv", false,
                        Encoding.GetEncoding("Shift_JIS")))
            {
                using (StreamWriter swCC00 = new StreamWriter("Unryo00.csv", false,
                            Encoding.GetEncoding("Shift_JIS")))
                {
                    using (StreamWriter swCC00And10 = new StreamWriter("Unryo00And10.csv", false,
                            Encoding.GetEncoding("Shift_JIS")))
                    {
                        using (StreamReader srUnryoDay = new StreamReader("UnryoDay.csv",
                               Encoding.GetEncoding("Shift_JIS")))
                        {
                            using (StreamReader srRandom = new StreamReader("random.csv",
                                Encoding.GetEncoding("Shift_JIS")))
                            {
                                // Skips the header of random.csv, whose data rows start at
                                // 1982-01-01 00:00 with one row per hour and no February 29.
                                srRandom.ReadLine();

                                // UnryoDay.csv starts in 1981 but random.csv starts in 1982, so
                                // the 365 days of 1981 are skipped to line the two files up.
                                for (int i = 0; i < 365; i++)
                                {
                                    srUnryoDay.ReadLine();
                                }

                                DateTime dt = new DateTime(1982, 1, 1, 0, 0, 0);
                                string line;
                                // Each UnryoDay.csv line is one calendar day, February 29
                                // included. On that date the line is consumed but no random.csv
                                // rows are read, since random.csv has none for it, while dt still
                                // advances one day.
                                while ((line = srUnryoDay.ReadLine()) != null)
                                {
                                    // Field 1 is the day label written by checkCloud: 10, 5 or 0.
                                    int cloudCover = int.Parse(line.Split(',')[1]);

                                    // ２月29日でないとき //
                                    if ( ! (dt.Month == 2 && dt.Day == 29) )
                                    {
                                        if (cloudCover == 10)
                                        {
                                            swCC10.Write(dt.ToShortDateString());
                                            swCC00And10.Write(dt.ToShortDateString());
                                        }

                                        else if (cloudCover == 0)
                                        {
                                            swCC00.Write(dt.ToShortDateString());
                                            swCC00And10.Write(dt.ToShortDateString());
                                        }

                                        // 1時間ずつ進める
                                        for (int i = 0; i < 24; i++)
                                        {
                                            // All 24 rows are read for every non-leap day, even
                                            // one labelled 5 that is not written, so random.csv
                                            // stays in step with the days.
                                            line = srRandom.ReadLine();
                                            // Field 10 is the residual atm − atmH from
                                            // removeRandom. A zero marks an hour with no
                                            // transmissivity and is written as a single space,
                                            // which makeARData_CC treats as a blank cell.
                                            string residual = line.Split(',')[10];
                                            if (double.Parse(residual) == 0)
                                                residual = " ";

                                            if (cloudCover == 10)
                                            {
                                                swCC10.Write("," + residual);
                                                swCC00And10.Write("," + residual);
                                            }

                                            else if (cloudCover == 0)
                                            {
                                                swCC00.Write("," + residual);
                                                swCC00And10.Write("," + residual);
                                            }
                                        }

                                        if (cloudCover == 10)
                                        {
                                            swCC10.WriteLine();
                                            swCC00And10.WriteLine();
                                        }

                                        else if (cloudCover == 0)
                                        {
                                            swCC00.WriteLine();
                                            swCC00And10.WriteLine();
                                        }
                                    }

                                    // 一日進める
                                    dt = dt.AddDays(1);

                                    // Stops after 1999-12-31, the last day covered by random.csv.
                                    if (dt.Year > 1999)
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// 気象庁からのデータ取得
        /// </summary>
        private static void getWeb()
        {
            // 一日ずつ進める
            DateTime dt = new DateTime(1981, 1, 1);

            // Writes one line per three-hourly reading as date, hour, value, giving seven lines
            // per day for hours 3, 6, …, 21; checkCloud relies on exactly this layout.
            using (StreamWriter swCC = new StreamWriter("Unryo.csv",
                false, Encoding.GetEncoding("Shift_JIS")))
            {
                // 7305 iterations are 20 years of 365 days plus the 5 leap days of 1984, 1988,
                // 1992, 1996 and 2000, so the loop runs from 1981-01-01 through 2000-12-31.
                for (int j = 0; j < 365 * 20 + 5; j++)
                {
                    // 毎回新しいWebClientが必要らしい
                    using System.Net.WebClient wc = new System.Net.WebClient();

                    // Webページのhtmlを取得（データはdataにstringで格納）
                    string data =
                        wc.DownloadString(
                        "http://www.data.jma.go.jp/obd/stats/etrn/view/hourly_s1.php?prec_no=14&block_no=47412&year=" + dt.Year + "&month=" + dt.Month + "&day=" + dt.Day + "&view=");

                    // 改行で分割
                    string[] lines = data.Split('\n');

                    // 3時間ずつずれる
                    for (int i = 0; i < 7; i++)
                    {
                        // これは，気象庁の部分を変更したら変わる可能性がある．
                        string[] words =
                            lines[128 + i * 3].Split(new string[] { "</td><td class=\"data_0_0\">" },
                            StringSplitOptions.None);

                        // The reading sits in the second-to-last piece of the split row; trailing
                        // '+' and '-' marks are trimmed so that checkCloud can int.Parse the
                        // value.
                        string cc = words[words.Length - 2].TrimEnd(new char[] { '+', '-' });

                        // (1 + i) * 3 turns i = 0…6 into the hours 3, 6, …, 21.
                        swCC.WriteLine(dt.ToShortDateString() + "," + (1 + i) * 3 + ","
                            + cc);
                    }

                    // 1日進める
                    dt = dt.AddDays(1);

                    // Prints the next date to be fetched as a progress line.
                    Console.WriteLine(dt.ToShortDateString());
                }
            }
        }


        /// <summary>
        /// 雲量が下位２つのものでそれぞれの晴天率を計る
        /// </summary>
        private static void checkCloud()
        {
            // First pass: for each day of the year, counts how many three-hourly readings were 10
            // (cloudy) and how many were anything else, and expands each reading into hourly rows
            // in UnryoAll.csv.
            using (StreamWriter swCCRate = new StreamWriter("UnryoRate.csv", false,
                Encoding.GetEncoding("Shift_JIS")))
            {
                using (StreamWriter swAll = new StreamWriter("UnryoAll.csv", false,
                    Encoding.GetEncoding("Shift_JIS")))
                {
                    using (StreamReader srCC =
                        new StreamReader("Unryo.csv", Encoding.GetEncoding("Shift_JIS")))
                    {
                        // 1日ずつ進める．
                        DateTime dt = new DateTime(1981, 1, 1, 0, 0, 0);

                        // Indexed by day of year 0–364 across all years; readings on February 29
                        // are not counted.
                        int[] cloud = new int[365];
                        int[] clear = new int[365];

                        string line;
                        // 年始からの日数
                        int doy = -1;
                        while ((line = srCC.ReadLine()) != null)
                        {
                            string[] words = line.Split(',');

                            // 2月29日を除く
                            if (!((dt.Month == 2) && (dt.Day == 29)))
                            {
                                // 0時の時は doyを進める．
                                if (dt.Hour == 0)
                                {
                                    // doy advances only on the first reading of a day, the only
                                    // row where dt sits at hour 0, and wraps at 365 so that every
                                    // year reuses the same slots.
                                    doy++;
                                    if (doy == 365)
                                        doy = 0;
                                }

                                // 曇り
                                if (int.Parse(words[2]) == 10)
                                    cloud[doy]++;
                                // 晴れ
                                else
                                    clear[doy]++;
                            }

                            // ３時はちょっと分かりにくいので．
                            if (words[1] == "3")
                            {
                                // The 3 o'clock reading also fills hours 0 and 1, then dt moves
                                // from 0 to 2 so that the shared lines below write hours 2, 3 and
                                // 4. Each other reading at hour h fills h−1, h and h+1, and the 21
                                // o'clock reading adds hour 23, so every day gets 24 rows.
                                swAll.WriteLine(dt.ToShortDateString() + ", 0, " + words[2]);
                                swAll.WriteLine(dt.ToShortDateString() + ", 1, " + words[2]);
                                dt = dt.AddHours(2);
                            }

                            swAll.WriteLine(dt.ToShortDateString() + ", " + dt.Hour + ", " + words[2]);


                            swAll.WriteLine(dt.ToShortDateString() + ", " + (dt.Hour + 1) + ", " + words[2]);
                            swAll.WriteLine(dt.ToShortDateString() + ", " + (dt.Hour + 2) + ", " + words[2]);

                            // ３時間進める．
                            dt = dt.AddHours(3);

                            // 21時はちょっと分かりにくいので
                            if (words[1] == "21")
                            {
                                swAll.WriteLine(dt.ToShortDateString() + ", 23, " + words[2]);

                                // 一時間進める．
                                dt = dt.AddHours(1);
                            }
                        }

                        // Writes the day number 1–365, the cloudy count, the other count and the
                        // cloudy fraction; for example, 60 cloudy and 80 other readings give 60 /
                        // 140 ≈ 0.4286.
                        for (int i = 0; i < cloud.Length; i++)
                        {
                            swCCRate.WriteLine((i + 1) + ", " + cloud[i] + ", " + clear[i] + ", " +
                                ((double)cloud[i] / (cloud[i] + clear[i])));
                        }
                    }
                }
            }


            // Second pass: one daily cloud label per calendar day, February 29 included, written
            // to UnryoDay.csv.
            using (StreamReader srCC =
                new StreamReader("Unryo.csv", Encoding.GetEncoding("Shift_JIS")))
            {
                using (StreamWriter swDay = new StreamWriter("UnryoDay.csv", false,
                    Encoding.GetEncoding("Shift_JIS")))
                {
                    int cc = -1;
                    bool unchanged = false;
                    int maxCC = 0;
                    // 1日ずつ進める．
                    DateTime dt = new DateTime(1981, 1, 1, 0, 0, 0);

                    string line;
                    while ((line = srCC.ReadLine()) != null)
                    {
                        string[] words = line.Split(',');

                        if (words[1] == "3")
                        {
                            unchanged = true;
                            // The 3 o'clock reading opens a new day and resets both the first
                            // value and the running maximum.
                            cc = maxCC = int.Parse(words[2]);
                        }
                        else
                        {
                            if (cc != int.Parse(words[2]))
                                unchanged = false;
                            maxCC = Math.Max(maxCC, int.Parse(words[2]));
                        }


                        if (words[1] == "21")
                        {
                            // The label is 10 when all seven readings were 10, 0 when none reached
                            // 10, and 5 otherwise. For example, readings 10,10,9,10,10,10,10 give
                            // 5, and readings that stay at 9 or below give 0.
                            if (unchanged && cc == 10)
                                swDay.WriteLine(dt.ToShortDateString() + ",10");
                            else if (maxCC <= 9)
                                swDay.WriteLine(dt.ToShortDateString() + ",0");
                            else
                                swDay.WriteLine(dt.ToShortDateString() + ",5");

                            // Returns the state to its values before a 3 o'clock reading; that
                            // reading overwrites cc and maxCC in any case.
                            cc = -1;
                            unchanged = false;
                            maxCC = 0;

                            // 一日進める．
                            dt = dt.AddDays(1);
                        }
                    }
                }
            }


            // Third pass: counts transitions of a two-state chain per day of year, with a reading
            // counted as clear whenever it is not 10.
            using (StreamReader srCC =
                new StreamReader("Unryo.csv", Encoding.GetEncoding("Shift_JIS")))
            {
                using (StreamWriter swTr = new StreamWriter("UnryoTrans.csv", false,
                    Encoding.GetEncoding("Shift_JIS")))
                {
                    // 1日ずつ進める．
                    DateTime dt = new DateTime(1981, 1, 1, 0, 0, 0);

                    int[] cToC = new int[365];
                    int[] cToO = new int[365];
                    int[] oToC = new int[365];
                    int[] oToO = new int[365];

                    // Holds the state of the previous reading, also across midnight, but a
                    // transition into a 3 o'clock reading is not counted.
                    bool prevClear = false;

                    string line;
                    int j = 0;
                    while ((line = srCC.ReadLine()) != null)
                    {
                        string[] words = line.Split(',');

                        // 2月29日を除く
                        if (!((dt.Month == 2) && (dt.Day == 29)))
                        {
                            bool nowClear = ! (int.Parse(words[2]) == 10);

                            // Only transitions inside one day are counted, 3→6 through 18→21,
                            // which makes six per day.
                            if (words[1] != "3")
                            {
                                if (prevClear && nowClear)
                                    cToC[j]++;
                                else if (prevClear && (! nowClear))
                                    cToO[j]++;
                                else if ((! prevClear) && nowClear)
                                    oToC[j]++;
                                else if ((! prevClear) && (! nowClear))
                                    oToO[j]++;
                            }

                            // j, the day-of-year slot, advances after the 21 o'clock reading of a
                            // non-leap day and wraps at 365, in the same way as doy in the first
                            // pass.
                            if (words[1] == "21")
                            {
                                j++;
                                if (j == 365)
                                    j = 0;
                            }

                            prevClear = nowClear;
                        }

                        // 一日進める．
                        if (words[1] == "21")
                            dt = dt.AddDays(1);
                    }

                    swTr.WriteLine("日付,晴れ→晴れ,晴れ→曇り,曇り→晴れ,曇り→曇り,"
                        + "(晴れ→晴れ)確率,(曇り→曇り)確率,不変分布（晴れ）,不変分布（曇り）");

                    for (int i = 0; i < cToC.Length; i++)
                    {
                        // p1 is the chance that clear stays clear and p2 the chance that cloudy
                        // stays cloudy; inv1 and inv2 are the chain's long-run clear and cloudy
                        // shares. For example, p1 = 0.8 and p2 = 0.6 give inv1 = 0.4 / 0.6 ≈ 0.667
                        // and inv2 = 0.2 / 0.6 ≈ 0.333.
                        double p1 = (double)cToC[i] / (cToC[i] + cToO[i]);
                        double p2 = (double)oToO[i] / (oToC[i] + oToO[i]);
                        double inv1 = (1 - p2) / (2 - p1 - p2);
                        double inv2 = (1 - p1) / (2 - p1 - p2);
                        swTr.WriteLine(1 + i + "," + cToC[i] + "," + cToO[i] + "," +
                            oToC[i] + "," + oToO[i] + "," + p1 + "," +
                            p2 + "," + inv1 + "," + inv2);
                    }
                }

            }
        }


        /// <summary>
        /// AMeDASデータから
        /// 全天日射量と大気透過率の大気圏外時系列を求める．
        /// </summary>
        private static void makeAtmosTrans()
        {
            //-------------------------------------------
            // 変数宣言
            //-------------------------------------------

            DateTime dt = new DateTime(1981, 1, 1, 1, 0, 0);

            // test passes the same fixed arguments to Sun. The first Update sets sunrise and
            // sunset for the starting day.
            Sun sun = new Sun(43.0000, 3.5, 0, 141.0000, 19.9, 0, 135, 0, 0);
            sun.Update(dt);
            DateTime sunSet = sun.GetSunSetTime();
            DateTime sunRise = sun.GetSunRiseTime();

            using (StreamWriter swOut = new StreamWriter("outH_Rad.csv", false,
                    Encoding.GetEncoding("Shift_JIS")))
            {
                //-------------------------------------------
                // 処理開始
                //-------------------------------------------
                using (StreamReader srOutH = new StreamReader("outH.csv",
                    Encoding.GetEncoding("Shift_JIS")))
                {
                    // unryoAll.csv is the hourly cloud file from the first pass of checkCloud. It
                    // is read one line per outH.csv line, so both files must have one row per hour
                    // from the same starting point.
                    using (StreamReader srUnryoAll = new StreamReader("unryoAll.csv",
                        Encoding.GetEncoding("Shift_JIS")))
                    {

                        // This column order (date, hour, temperature, humidity, global,
                        // extraterrestrial, sin of altitude, success, transmissivity, cloud) is
                        // what removeTrend reads by index 2, 3, 8 and 9.
                        swOut.WriteLine("日付,時刻,乾球温度[C], " +
                            "絶対湿度[g/kg], 水平面全天日射[W/m2],大気圏外水平面日射[W/m2], " +
                            "sin(太陽高度)[-], 計算成功[-], 大気透過率[-], 雲量");

                        string line;

                        while ((line = srOutH.ReadLine()) != null)
                        {
                            // Field 2 is the cloud reading copied to the end of each output row.
                            // It is read before the leap-day check so that a February 29 line is
                            // consumed from both files together.
                            string cc = srUnryoAll.ReadLine().Split(',')[2];

                            // 2月29日を除く
                            if (!((dt.Month == 2) && (dt.Day == 29)))
                            {
                                // Sunrise and sunset are refreshed once per day, as soon as dt
                                // reaches a date other than the one they were computed for.
                                if (sunSet.Day != dt.Day)
                                {
                                    sun.Update(dt);

                                    sunSet = sun.GetSunSetTime();
                                    sunRise = sun.GetSunRiseTime();
                                }



                                string[] words = line.Split(',');

                                // Dividing field 4 by 0.0036 is the same as multiplying it by
                                // about 277.8, so 1.8 becomes 500; the header labels the result
                                // W/m2.
                                double hdr_inc = double.Parse(words[4]) / 0.0036;

                                swOut.Write(words[0] + "," + dt.Hour + "," + words[2]
                                    + "," + words[3] + "," + hdr_inc.ToString("F2") +
                                    ",");

                                // 夜間及び明け方と日暮れ前は無理
                                if ((sunRise.AddMinutes(60) < dt) &&
                                    (dt < sunSet.AddMinutes(-60)))
                                {
                                    // Only hours more than an hour after sunrise and more than an
                                    // hour before sunset are solved. Every other hour gets 0 in
                                    // all solved columns, which removeTrend treats as having no
                                    // transmissivity. Updating to dt gives the altitude for this
                                    // hour.
                                    sun.Update(dt);
                                    double sinH = Math.Sin(sun.Altitude);
                                    double exRadiation = sun.GetExtraterrestrialRadiation();
                                    bool success;
                                    double atmTrans = getATMTrans(sinH, exRadiation, hdr_inc, out success);

                                    // Writes the extraterrestrial horizontal value (exRadiation
                                    // times the sine of altitude), the sine of altitude, the
                                    // success flag, the transmissivity and the cloud reading.
                                    swOut.WriteLine((exRadiation * sinH) + "," +
                                              Math.Sin(sun.Altitude) + "," + success.ToString() +
                                              "," + atmTrans + ", " + cc);
                                }
                                else
                                {
                                    swOut.WriteLine("0,0,0,0," + cc);
                                }
                            }

                            // dt advances one hour for every outH.csv line, February 29 included,
                            // so the dates stay aligned with the input rows.
                            dt = dt.AddHours(1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Erbsの日射モデルと水平面全天日射量から大気透過率を求める．
        /// </summary>
        /// <param name="sinH">太陽高度のsin</param>
        /// <param name="exRadiation">水平面大気圏外日射量</param>
        /// <param name="globalHorizontalRadiation">水平面全天日射量</param>
        /// <param name="success">求まったかどうか</param>
        /// <returns>大気透過率</returns>
        private static double getATMTrans(double sinH, double exRadiation,
            double globalHorizontalRadiation, out bool success)
        {
            // The modelled global horizontal radiation is dn·sinH + dff. At transmissivity 0 both
            // terms are 0, and at 1 the diffuse term is 0 and the total is exRadiation·sinH, so a
            // root lies in [0, 1] when the measured value falls between these.
            double dn;
            double dff;
            success = false;
            // A measured value below the model at 0, which can only be a negative value, returns 0
            // with success false.
            getDirectAndDiffuseRadiation(0, sinH, exRadiation, out dn, out dff);
            // もし mが0のときの値が全天日射量以上なら
            if (globalHorizontalRadiation < dn * sinH + dff)
                return 0;
            // A measured value above exRadiation·sinH, the highest value the model reaches at 1,
            // returns 1 with success false.
            getDirectAndDiffuseRadiation(1, sinH, exRadiation, out dn, out dff);
            // もし mが1のときの値が全天日射量以下なら
            if (dn * sinH + dff < globalHorizontalRadiation)
                return 1;
            success = true;

            // Bisection on [0, 1] with tolerance 0.0001 for the transmissivity at which measured
            // minus modelled radiation is zero. The checks above guarantee that the difference is
            // ≥ 0 at 0 and ≤ 0 at 1. The delegate overwrites dn and dff as scratch values.
            return Roots.Bisection(0, 1, 0.0001, 
                delegate(double atmTrans)
            {
                getDirectAndDiffuseRadiation(atmTrans, sinH, exRadiation, out dn, out dff);
                return globalHorizontalRadiation - (dn * sinH + dff);
            });
            
        }

        /// <summary>
        /// Erbsの日射モデルに基づいて水平面直達日射量と散乱日射量を求める．
        /// </summary>
        /// <param name="aTransmissivity">大気透過率</param>
        /// <param name="sinAltitude">太陽高度のサイン</param>
        /// <param name="exRadiation">大気圏外水平面日射</param>
        /// <param name="directNormalRadiation">法線面直達日射</param>
        /// <param name="diffuseHorizontalRadiation">水平面散乱日射</param>
        private static void getDirectAndDiffuseRadiation(double aTransmissivity, 
            double sinAltitude, double exRadiation, 
            out double directNormalRadiation, out double diffuseHorizontalRadiation)
        {
            // 法線面直達日射
            double mNum = Math.Pow(aTransmissivity, 1 / sinAltitude);
            // The direct normal value is exRadiation·P^(1/sinAltitude), so it drops faster as the
            // sun gets lower. For example, P = 0.7 and sinAltitude = 0.5 give 0.49·exRadiation.
            directNormalRadiation = exRadiation * mNum;

            // 水平面散乱日射を求める
            double diNum = (0.8672 + 0.7505 * sinAltitude) *
                Math.Pow(aTransmissivity, 0.421 / sinAltitude) *
                Math.Pow((1 - Math.Pow(aTransmissivity, 1 / sinAltitude)), 2.277);
            // Diffuse radiation is exRadiation·sinAltitude·diNum/(1 + diNum), so it stays below
            // the extraterrestrial horizontal value. For P = 0.7 and sinAltitude = 0.5, diNum ≈
            // 1.2425·0.7406·0.2158 ≈ 0.1986, which gives about 0.0828·exRadiation and a global
            // total of about (0.245 + 0.0828) ≈ 0.328 times exRadiation.
            diffuseHorizontalRadiation = exRadiation * sinAltitude * 
                (diNum / (1 + diNum));
        }

        /// <summary>
        /// 気候変動成分を除去する．
        /// </summary>
        private static void removeTrend()
        {
            // Removes a one-year moving average from temperature, humidity and transmissivity. For
            // the hour at the centre of the window, it writes the value, its average and their
            // difference.
            using (StreamWriter swRemove = new StreamWriter("outH_Rad_Trend.csv", 
                false, Encoding.GetEncoding("Shift_JIS")))
            {
                using (StreamReader srAtm = new StreamReader("outH_Rad.csv", 
                    Encoding.GetEncoding("Shift_JIS")))
                {
                    // Skips the header of outH_Rad.csv.
                    srAtm.ReadLine();

                    // Later steps read fields 8–11 of these rows: corrected temperature, humidity
                    // and transmissivity, then the cloud reading.
                    swRemove.WriteLine("日付,時刻,乾球温度[C],絶対湿度[g/kg],大気透過率[-],"
                        + "移動平均乾球温度[C],移動平均絶対湿度[g/kg],移動平均大気透過率[-],"
                        + "補正後乾球温度[C],補正後絶対湿度[g/kg],補正後大気透過率[-],雲量");

                    DateTime dt = new DateTime(1981, 1, 1, 0, 0, 0);
                    // centreDt trails the read position by 4379 hours. Rows are written only for
                    // 1982–1999, so partial windows at the start are never output.
                    DateTime centreDt = dt.AddHours(-(365 * 12 - 1));

                    string line;
                    double sumD = 0;
                    double sumH = 0;
                    double sumA = 0;
                    double sumN = 0;
                    // Ring buffers of 8761 slots, one more than a year of hours, holding the
                    // window behind the running sums.
                    double[] dbts = new double[365 * 24 + 1];
                    double[] ws = new double[365 * 24 + 1];
                    double[] ats = new double[365 * 24 + 1];
                    double[] valids = new double[365 * 24 + 1];
                    int[] css = new int[365 * 24 + 1];

                    // f is the slot the new row is written to; until it is overwritten, that slot
                    // holds the oldest value in the window.
                    int f = 0;
                    // g points at the slot 4381 ahead in the ring, which is the oldest entry and
                    // the one centred in the window. Once the ring has wrapped, that is the value
                    // for `centreDt`.
                    int g = 365 * 12 + 1;
                    while ((line = srAtm.ReadLine()) != null)
                    {
                        string[] words = line.Split(',');

                        // halfPre is the slot before f and halfPos the slot after it, both
                        // wrapping around the 8761-slot ring.
                        int halfPre;
                        if (f == 0)
                            halfPre = 365 * 24;
                        else
                            halfPre = f - 1;
                        int halfPos;
                        if (f == 365 * 24)
                            halfPos = 0;
                        else
                            halfPos = f + 1;

                        // The sums form a trapezoidal window of 8761 samples in which the oldest
                        // and newest weigh ½ and the rest weigh 1, a total weight of 8760. This
                        // step drops the old oldest value (weight ½) and halves the next value,
                        // which becomes the new oldest.
                        sumD -= dbts[f] / 2;
                        sumH -= ws[f] / 2;
                        sumA -= ats[f] / 2;
                        sumN -= valids[f] / 2;

                        sumD -= dbts[halfPos] / 2;
                        sumH -= ws[halfPos] / 2;
                        sumA -= ats[halfPos] / 2;
                        sumN -= valids[halfPos] / 2;

                        dbts[f] = double.Parse(words[2]);
                        ws[f] = double.Parse(words[3]);
                        ats[f] = double.Parse(words[8]);
                        css[f] = int.Parse(words[9]);

                        // valids counts hours with transmissivity, so removeAT averages only valid
                        // hours. Zero rows stay zero in the corrected output.
                        if (double.Parse(words[8]) == 0)
                            valids[f] = 0;
                        else
                            valids[f] = 1;

                        // The new sample then enters at weight ½, and the previous newest value,
                        // at halfPre, is raised from ½ to 1.
                        sumD += dbts[f] / 2;
                        sumH += ws[f] / 2;
                        sumA += ats[f] / 2;
                        sumN += valids[f] / 2;



                        sumD += dbts[halfPre] / 2;
                        sumH += ws[halfPre] / 2;
                        sumA += ats[halfPre] / 2;
                        sumN += valids[halfPre] / 2;

                        if (1981 < centreDt.Year && centreDt.Year < 2000)
                        {
                            // 平均
                            double removeDBT = sumD / (365 * 24);
                            // removeDBT and removeW divide by the fixed window weight 8760, but
                            // removeAT divides by sumN, the count of hours with transmissivity
                            // under the same weights. If about 3000 hours of the window have a
                            // value, removeAT is the mean over those hours only.
                            double removeW = sumH / (365 * 24);
                            double removeAT = sumA / sumN;

                            double diffAT = ats[g] - removeAT;
                            if (ats[g] == 0)
                                removeAT = diffAT = 0;

                            swRemove.WriteLine(centreDt.ToShortDateString() + ","
                                + centreDt.Hour + "," + dbts[g] + "," + ws[g] + ","
                                + ats[g] + "," + removeDBT + "," + removeW
                                + "," + removeAT + "," + (dbts[g] - removeDBT) + "," +
                                (ws[g] - removeW) + "," + diffAT + "," + css[g]);
                        }

                        // centreDt and dt both skip February 29, matching outH_Rad.csv, which has
                        // no rows for that date.
                        centreDt = centreDt.AddHours(1);
                        if (centreDt.Month == 2 && centreDt.Day == 29)
                            centreDt = centreDt.AddDays(1);

                        dt = dt.AddHours(1);
                        if (dt.Month == 2 && dt.Day == 29)
                            dt = dt.AddDays(1);

                        // f and g advance together and wrap at 8761, so g stays 4380 samples
                        // behind the value just written, the midpoint of the 8761-sample window.
                        f++;
                        g++;
                        if (f == 365 * 24 + 1)
                            f = 0;

                        if (g == 365 * 24 + 1)
                            g = 0;
                    }
                }
            }

        }

        /// <summary>
        /// 日平均情報
        /// </summary>
        private static void makeDailyAverageData()
        {
            // First pass: copies the corrected columns 8–10 of outH_Rad_Trend.csv into
            // hourlyData.csv and writes one mean per day to dailyData.csv.
            using (StreamWriter swHourly = new StreamWriter("hourlyData.csv", false,
                Encoding.GetEncoding("Shift_JIS")))
            {
                using (StreamWriter swDaily = new StreamWriter("dailyData.csv", false,
                    Encoding.GetEncoding("Shift_JIS")))
                {
                    using (StreamReader srCorrect = new StreamReader("outH_Rad_Trend.csv",
                        Encoding.GetEncoding("Shift_JIS")))
                    {
                        srCorrect.ReadLine();

                        swHourly.WriteLine("日付,時刻,乾球温度[C],絶対湿度[g/kg],日平均大気透過率[-]");
                        swDaily.WriteLine("日付,乾球温度[C],絶対湿度[g/kg],日平均大気透過率[-]");

                        // Starts at 1982-01-01 00:00, the first centre hour that removeTrend
                        // writes.
                        DateTime dt = new DateTime(1982, 1, 1, 0, 0, 0);
                        double dbt = 0;
                        double w = 0;
                        double at = 0;
                        int num = 0;
                        string line;
                        while ((line = srCorrect.ReadLine()) != null)
                        {
                            string[] words = line.Split(',');

                            swHourly.WriteLine(dt.ToShortDateString() + "," +
                                dt.Hour + "," + words[8] + ","
                                + words[9] + "," + words[10]);

                            dbt += double.Parse(words[8]);
                            w += double.Parse(words[9]);
                            at += double.Parse(words[10]);

                            // num counts hours with nonzero corrected transmissivity, so the daily
                            // transmissivity mean covers only those hours while temperature and
                            // humidity divide by 24. A day with no such hour gives 0/0, which is
                            // written as NaN.
                            if (double.Parse(words[10]) != 0)
                                num++;

                            // True only at hour 23, the last hour before the date changes.
                            if (dt.Day != dt.AddHours(1).Day)
                            {
                                swDaily.WriteLine(dt.ToShortDateString() + "," +
                                   (dbt / 24) + "," + (w / 24) + "," + (at / num).ToString("F2"));


                                dbt = w = at = num = 0;
                            }
                            dt = dt.AddHours(1);
                            if (dt.Month == 2 && dt.Day == 29)
                                dt = dt.AddDays(1);
                        }
                    }
                }
            }


            //　時刻ごとに無理やり平均を取って書き出す．
            using (StreamWriter swAve = new StreamWriter("hourlyDataAVE.csv", false,
                Encoding.GetEncoding("Shift_JIS")))
            {
                // Second pass: averages hourlyData.csv by month, day and hour over all years and
                // writes the result to hourlyDataAVE.csv.
                using (StreamReader srCorrect = new StreamReader("hourlyData.csv",
                    Encoding.GetEncoding("Shift_JIS")))
                {
                    srCorrect.ReadLine();

                    // この年であることが特別あるわけではない。
                    DateTime dt = new DateTime(1981, 1, 1, 0, 0, 0);

                    // Keys have the form "MMddHH", such as "010100" for January 1 at 00:00. The
                    // 8760 keys come from 1981, a non-leap year, so there is no key for February
                    // 29.
                    Dictionary<string, double> dbt = new Dictionary<string, double>();
                    Dictionary<string, double> w = new Dictionary<string, double>();
                    Dictionary<string, double> at = new Dictionary<string, double>();

                    for (int i = 0; i < 365 * 24; i++)
                    {
                        dbt[dt.ToString("MMddHH")] = 0;
                        w[dt.ToString("MMddHH")] = 0;
                        at[dt.ToString("MMddHH")] = 0;

                        dt = dt.AddHours(1);
                    }

                    dt = new DateTime(1982, 1, 1, 0, 0, 0);

                    string line;
                    while ((line = srCorrect.ReadLine()) != null)
                    {
                        // 閏日は飛ばしている
                        if (!(dt.Month == 2 && dt.Day == 29))
                        {
                            string[] words = line.Split(',');

                            // Rows from different years with the same month, day and hour
                            // accumulate into one key.
                            dbt[dt.ToString("MMddHH")] += double.Parse(words[2]);
                            w[dt.ToString("MMddHH")] += double.Parse(words[3]);
                            at[dt.ToString("MMddHH")] += double.Parse(words[4]);
                        }
                        dt = dt.AddHours(1);
                        if (dt.Month == 2 && dt.Day == 29)
                            dt = dt.AddDays(1);
                    }

                    swAve.WriteLine("月日,時刻,乾球温度[C],絶対湿度[g/kg],大気透過率[-]");

                    // 再度 1999年
                    dt = new DateTime(1999, 1, 1, 0, 0, 0);
                    // Divides by 18, the number of years from 1982 to 1999 in the input. The
                    // non-leap year 1999 is walked only to produce the 8760 keys in calendar
                    // order.
                    for (int i = 0; i < 365 * 24; i++)
                    {
                        string date = dt.ToString("MMddHH");
                        // 18年分で均す．
                        swAve.Write(dt.ToString("MM/dd") + ", " + dt.Hour + ",");
                        swAve.Write((dbt[date] / 18) + ", ");
                        swAve.Write((w[date] / 18) + ", ");
                        swAve.WriteLine((at[date] / 18).ToString());

                        dt = dt.AddHours(1);
                    }
                }
            }

            // Third pass: groups hourlyDataAVE.csv into blocks of 24 rows, one block per day, and
            // appends the cloudy fraction from the matching line of UnryoRate.csv.
            using (StreamWriter swAve = new StreamWriter("dailyDataAVE.csv", false,
                    Encoding.GetEncoding("Shift_JIS")))
            {
                using (StreamReader srCorrect = new StreamReader("hourlyDataAVE.csv",
                    Encoding.GetEncoding("Shift_JIS")))
                {
                    using (StreamReader srUnryo = new StreamReader("UnryoRate.csv",
                        Encoding.GetEncoding("Shift_JIS")))
                    {
                        srCorrect.ReadLine();

                        int num = 0;
                        int numB = 0;
                        double dbt = 0;
                        double w = 0;
                        double at = 0;
                        string line;
                        while ((line = srCorrect.ReadLine()) != null)
                        {
                            string[] words = line.Split(',');

                            dbt += double.Parse(words[2]);
                            w += double.Parse(words[3]);
                            at += double.Parse(words[4]);

                            // numB counts nonzero hours so that the daily transmissivity mean
                            // covers only those hours; the other means divide by 24.
                            if (double.Parse(words[4]) != 0)
                                numB++;

                            num++;

                            if (num == 24)
                            {
                                // Field 3 of UnryoRate.csv is the cloudy fraction for that day of
                                // the year, and its 365 lines match the 365 day blocks read here.
                                string ss = srUnryo.ReadLine().Split(',')[3];



                                // words[0] of the last row in the block is the block's MM/dd date.
                                swAve.Write(words[0] + ",");
                                swAve.Write(dbt / 24 + ",");
                                swAve.Write(w / 24 + ",");
                                swAve.Write((at / numB) + ",");
                                swAve.WriteLine(ss);

                                dbt = w = at = numB = 0;
                                num = 0;
                            }
                        }
                    }
                }
            }

        }




        private static void makeHourlyAverageData()
        {

            // The seasonal series come from the Fourier fit and are splined to 8760 hourly values,
            // where index 0 is January 1 at 00:00.
            double[] dbt365;
            double[] hr365;
            double[] rad365;
            double[] cc365;

            makeDailyDataWithFFT(out dbt365, out hr365, out rad365, out cc365);

            double[] dbtD;
            double[] hrtD;
            double[] radD;
            double[] ccD;

            interpolate365Data(dbt365, hr365, rad365, cc365,
                out dbtD, out hrtD, out radD, out ccD);

            using (StreamWriter swHourly = new StreamWriter("hourlyDataAVE_RemoveSY.csv", false,
                    Encoding.GetEncoding("Shift_JIS")))
            {
                using (StreamWriter swDay = new StreamWriter("hourlyDataAVE_RemoveSY_24.csv", false,
                    Encoding.GetEncoding("Shift_JIS")))
                {
                    using (StreamReader srAve = new StreamReader("hourlyDataAVE.csv",
                        Encoding.GetEncoding("Shift_JIS")))
                    {
                        using (StreamReader srHourly = new StreamReader("hourlyData.csv",
                            Encoding.GetEncoding("Shift_JIS")))
                        {
                            using (StreamReader srUnryoDay = new StreamReader("UnryoDay.csv",
                                Encoding.GetEncoding("Shift_JIS")))
                            {
                                // Skips the header of hourlyDataAVE.csv, whose 8760 rows follow
                                // the same hour index i as the splined series.
                                srAve.ReadLine();
                                swHourly.WriteLine("日付,時刻,乾球温度,絶対湿度,大気透過率,乾球温度-S,絶対湿度-S,大気透過率-S");

                                string line;
                                int i = 0;
                                double[] sumDBT = new double[24];
                                double[] sumW = new double[24];
                                double[] sumAT = new double[24];
                                int[] numAT = new int[24];
                                // 年始から何時間目かで見ていく
                                while ((line = srAve.ReadLine()) != null)
                                {
                                    swHourly.Write(line + ",");

                                    string[] words = line.Split(',');

                                    double dbt = double.Parse(words[2]);
                                    double w = double.Parse(words[3]);
                                    double atm = double.Parse(words[4]);

                                    // Each row minus its seasonal value is added to the slot for
                                    // its hour of day, so in the end each slot holds 365 daily
                                    // samples of the daily cycle.
                                    sumDBT[i % 24] += dbt - dbtD[i];
                                    sumW[i % 24] += w - hrtD[i];

                                    // 大気透過率が0の時刻は除く．
                                    if (atm != 0)
                                    {
                                        // Only hours with transmissivity count toward that hour's
                                        // mean; numAT keeps the count.
                                        sumAT[i % 24] += atm - radD[i];
                                        numAT[i % 24]++;
                                    }

                                    swHourly.Write((dbt - dbtD[i]) + ",");
                                    swHourly.Write((w - hrtD[i]) + ",");
                                    // An hour without transmissivity gets an empty cell instead of
                                    // a residual.
                                    if (atm == 0)
                                        swHourly.Write("");
                                    else
                                        swHourly.Write(atm - radD[i]);

                                    swHourly.WriteLine();



                                    i++;
                                }

                                // 月/日 ごとに
                                i = 0;
                                // Second part: the same deviation from the seasonal
                                // transmissivity, averaged per hour of day separately for days
                                // labelled 10 and days labelled 0 in UnryoDay.csv.
                                double[] sumAT10 = new double[24];
                                int[] numR10 = new int[24];

                                double[] sumAT0 = new double[24];
                                int[] numR0 = new int[24];

                                // 最初の1年分を読み飛ばす．
                                for (int j = 0; j < 365; j++)
                                {
                                    srUnryoDay.ReadLine();
                                }

                                // hourlyData.csv starts in 1982, which is why the 365 UnryoDay
                                // lines for 1981 are skipped above.
                                DateTime dt = new DateTime(1982, 1, 1, 0, 0, 0);

                                // 日雲量を表す．
                                int dayCC = -1;



                                // 一行読み飛ばす．//
                                srHourly.ReadLine();

                                while ((line = srHourly.ReadLine()) != null)
                                {
                                    if (dt.Hour == 0)
                                    {
                                        // A new day label is read at hour 0. Labels are 10, 5 or
                                        // 0, and days labelled 5 are left out of both averages.
                                        string[] words2 = srUnryoDay.ReadLine().Split(',');
                                        dayCC = int.Parse(words2[1]);       // 10と5と0がある．
                                    }

                                    string[] words = line.Split(',');

                                    double atm = double.Parse(words[4]);

                                    if (atm != 0)
                                    {
                                        atm -= radD[i];

                                        if (dayCC == 10)
                                        {
                                            sumAT10[dt.Hour] += atm;
                                            numR10[dt.Hour]++;
                                        }

                                        else if (dayCC == 0)
                                        {
                                            sumAT0[dt.Hour] += atm;
                                            numR0[dt.Hour]++;
                                        }
                                    }
                                    i++;

                                    // i wraps every 8760 hours, so every year is measured against
                                    // the same seasonal curve.
                                    if (i == 365 * 24)
                                        i = 0;


                                    dt = dt.AddHours(1);

                                    //  閏日は飛ばす．
                                    if (dt.Month == 2 && dt.Day == 29)
                                    {
                                        dt = dt.AddDays(1);

                                        // hourlyData.csv has no February 29 but UnryoDay.csv does,
                                        // so when dt jumps over that date the extra label line is
                                        // read and dropped to keep the two files in step.
                                        srUnryoDay.ReadLine();
                                    }
                                }

                                for (int j = 0; j < 24; j++)
                                {
                                    // Turns the sums into means; an hour with no samples keeps a
                                    // sum of 0.
                                    if (numAT[j] != 0)
                                        sumAT[j] /= numAT[j];

                                    if (numR10[j] != 0)
                                        sumAT10[j] /= numR10[j];

                                    if (numR0[j] != 0)
                                        sumAT0[j] /= numR0[j];
                                }


                                swDay.WriteLine("時刻,乾球温度,絶対湿度,大気透過率,大気透過率（雲量10）,大気透過率（雲量9未満）");
                                for (int j = 0; j < 24; j++)
                                {
                                    swDay.Write(j + ",");
                                    // Divides by 365 because the first part added one value per
                                    // day of the single averaged year.
                                    swDay.Write((sumDBT[j] / 365) + ",");
                                    swDay.Write((sumW[j] / 365) + ",");
                                    swDay.Write(sumAT[j] + ",");
                                    swDay.Write(sumAT10[j] + ",");
                                    swDay.WriteLine(sumAT0[j]);
                                }
                            }
                        }
                    }
                }
            }
        }

        private static void makeDailyDataWithFFT(out double[] dbt, out double[] hrt, out double[] rad, out double[] cc)
        {
            // Each pair of arrays holds Fourier coefficients for harmonics 0–4 over a 365-day
            // year: value(t) = Σ C[j]·cos(2πjt/365) − S[j]·sin(2πjt/365). S[0] is 0 because the
            // sine of 0 is 0.
            double[] dbtC ={ 0.0136, -11.5445, -0.7236, 0.5122, -0.2416 };
            double[] dbtS ={ 0, 5.3594, -0.4775, 0.5302, -0.2817 };

            double[] hrtC ={ 0.007, -4.3882, 0.5599, 0.2440, -0.2687,  };
            double[] hrtS ={ 0, 2.381, -1.3414, 0.4957, -0.1201 };

            double[] radC ={ 0.0146, 0.0967, -0.0072, -0.0008, 0.0109 };
            double[] radS ={ 0, 0.0038, 0.0028, -0.0116, 0.0003 };

            double[] ccMC ={ 0.7343, -0.0526, -0.0393, 0.0037, 0.0138 };
            double[] ccMS ={ 0, 0.0256, 0.0114, -0.0118, -0.0041 };

            double[] ccBC ={ 0.7694, -0.0497, 0.0083, 0.0141, 0.0022 };
            double[] ccBS ={ 0, -0.0067, -0.0044, 0.0022, 0.0001 };

            dbt = new double[365];
            hrt = new double[365];
            rad = new double[365];
            cc = new double[365];

            // ccM and cc, the latter filled from ccBC and ccBS, are two fitted series that are
            // combined after the loop.
            double[] ccM = new double[365];

            for (int j = 0; j < dbtC.Length; j++)
            {
                // Day t = 0 is January 1. At t = 0 every cosine is 1 and every sine is 0, so
                // dbt[0] is the sum of dbtC, about −11.984.
                double p = 2 * Math.PI * j / 365.0;
                for (int t = 0; t < 365; t++)
                {
                    double cos = Math.Cos(p * t);
                    double sin = Math.Sin(p * t);
                    dbt[t] += dbtC[j] * cos - dbtS[j] * sin;
                    hrt[t] += hrtC[j] * cos - hrtS[j] * sin;
                    rad[t] += radC[j] * cos - radS[j] * sin;
                    ccM[t] += ccMC[j] * cos - ccMS[j] * sin;
                    cc[t] += ccBC[j] * cos - ccBS[j] * sin;
                }
            }

            for (int j = 0; j < 365; j++)
            {
                // Combines the two series with the same invariant-share formula used for
                // UnryoTrans.csv in checkCloud. At t = 0, ccM ≈ 0.6599 and cc ≈ 0.7443, which
                // gives (1 − 0.6599) / (2 − 0.6599 − 0.7443) ≈ 0.571. Callers use the result as
                // the weight of the cloud-10 hourly profile.
                cc[j] = (1 - ccM[j]) / (2 - ccM[j] - cc[j]);
            }
        }

        private static void makeHourlyDataWithFFT(out double[] dbt, out double[] hrt, out double[] rad, out double[] cc10, out double[] cc00)
        {
            // Same form as makeDailyDataWithFFT, but over a 24-hour day with harmonics 0–3, where
            // index t is the hour of day. For example, dbt[0] is the sum of dbtC, −1.3705.
            double[] dbtC ={ 0, -2.0102, 0.6600, -0.0203 };
            double[] dbtS ={ 0, 1.2, -0.0492, -0.1270 };

            double[] hrtC ={ 0, -0.1166, 0.0264, 0.0067 };
            double[] hrtS ={ 0, 0.1300, 0.0315, -0.0058 };

            double[] radC ={ 0.1537, 0.2220, 0.0145, 0.0137 };
            double[] radS ={ 0, 0.0231, 0.0127, -0.0153 };

            // cc10 and cc00 are the hourly transmissivity profiles for cloud-10 hours and other
            // hours; callers mix them using the daily weight from makeDailyDataWithFFT.
            double[] cc10C ={ 0.0772, 0.4520, 0.0662, -0.0249 };
            double[] cc10S ={ 0, 0.0431, 0.0163, -0.0144 };

            double[] cc00C ={ 0.3787, 0.2029, 0.0115, 0.0138 };
            double[] cc00S ={ 0, 0.0036, 0.0034, -0.0043 };

            dbt = new double[24];
            hrt = new double[24];
            rad = new double[24];
            cc10 = new double[24];
            cc00 = new double[24];

            for (int j = 0; j < dbtC.Length; j++)
            {
                double p = 2 * Math.PI * j / 24.0;
                for (int t = 0; t < 24; t++)
                {
                    double cos = Math.Cos(p * t);
                    double sin = Math.Sin(p * t);
                    dbt[t] += dbtC[j] * cos - dbtS[j] * sin;
                    hrt[t] += hrtC[j] * cos - hrtS[j] * sin;
                    rad[t] += radC[j] * cos - radS[j] * sin;
                    cc10[t] += cc10C[j] * cos - cc10S[j] * sin;
                    cc00[t] += cc00C[j] * cos - cc00S[j] * sin;
                }
            }
        }

        private static void interpolate365Data(double[] dbt365, double[] hrt365,
            double[] rad365, double[] cc365,
            out double[] dbt, out double[] hrt, out double[] rad, out double[] cc)
        {
            // num comes from the input length, so the same routine serves one 365-day year as well
            // as the multi-year series built by removeRandom; each output has num × 24 hourly
            // values.
            int num = dbt365.Length;
            // The two extra slots are padding: slot 0 repeats the last day and slot num+1 repeats
            // the first, so the spline runs on smoothly across the year boundary as if the year
            // repeated.
            double[] x365 = new double[num + 2];
            double[] dbtD = new double[num + 2];
            double[] hrtD = new double[num + 2];
            double[] radD = new double[num + 2];
            double[] ccD = new double[num + 2];
            // 1~num番目に日データを配置
            dbt365.CopyTo(dbtD, 1);
            hrt365.CopyTo(hrtD, 1);
            rad365.CopyTo(radD, 1);
            cc365.CopyTo(ccD, 1);

            // 両端は反対側の値で折り返す．
            dbtD[num + 1] = dbtD[1];
            hrtD[num + 1] = hrtD[1];
            radD[num + 1] = radD[1];
            ccD[num + 1] = ccD[1];

            dbtD[0] = dbtD[num];
            hrtD[0] = hrtD[num];
            radD[0] = radD[num];
            ccD[0] = ccD[num];

            // 各日の値を正午の時刻に置く
            for (int i = 0; i < x365.Length; i++)
                x365[i] = -12 + 24 * i;

            // 日数 * 24時間 分
            double[] x = new double[num * 24];
            // The evaluation points are hours 0 … num·24 − 1. The knots sit at noons (−12 + 24i),
            // so hour 12 falls exactly on day 1, and hour 0 is interpolated between the wrapped
            // last day and day 1.
            for (int i = 0; i < x.Length; i++)
                x[i] = i;
            // The parameters must come from the same knots and values that are later passed to
            // Interpolate.
            double[] dbtParams = CubicSpline.GetParameters(x365, dbtD);
            double[] hrtParams = CubicSpline.GetParameters(x365, hrtD);
            double[] radParams = CubicSpline.GetParameters(x365, radD);
            double[] ccParams = CubicSpline.GetParameters(x365, ccD);

            dbt = CubicSpline.Interpolate(x365, dbtD, dbtParams, x);
            hrt = CubicSpline.Interpolate(x365, hrtD, hrtParams, x);
            rad = CubicSpline.Interpolate(x365, radD, radParams, x);
            cc = CubicSpline.Interpolate(x365, ccD, ccParams, x);
        }

        /// <summary>
        /// Writes one row per day to swingCoef.csv: the mean transmissivity deviation, the shift of
        /// the daily mean temperature and humidity, and the ratio of each day's range to a fixed
        /// reference range.
        /// </summary>
        private static void makeSwingCoefficient()
        {
            // 平均気温の日較差
            double diffMaxMinDB = 5.084;
            // 平均絶対湿度の日較差
            double diffMaxMinW = 0.364;

            double[] dbtDay;
            double[] hrDay;
            double[] radDay;
            double[] ccDay;
            // The seasonal base is built here as an 8760-hour series, and the 24-hour daily cycle
            // is built below.
            makeDailyDataWithFFT(out dbtDay, out hrDay, out radDay, out ccDay);

            double[] dbtBase;
            double[] hrBase;
            double[] radBase;
            double[] ccBase;
            interpolate365Data(dbtDay, hrDay, radDay, ccDay,
                out dbtBase, out hrBase, out radBase, out ccBase);

            double[] dbt;
            double[] hrt;
            double[] rad;
            double[] cc10;
            double[] cc00;

            makeHourlyDataWithFFT(out dbt, out hrt, out rad, out cc10, out cc00);

            using (StreamWriter swSW = new StreamWriter("swingCoef.csv", false,
                     Encoding.GetEncoding("Shift_JIS")))
            {
                using (StreamReader srAtm = new StreamReader("outH_Rad_Trend.csv",
                      Encoding.GetEncoding("Shift_JIS")))
                {
                    srAtm.ReadLine();

                    swSW.WriteLine("日付,平均大気透過率,乾球温度シフト,日較差比,絶対湿度シフト,日較絶対湿度差比,");

                    DateTime dt = new DateTime(1982, 1, 1, 0, 0, 0);

                    // j indexes the 8760-hour base and wraps each year. The maxima and minima
                    // start at −999 and 999 so that the first hour of each day replaces them.
                    int j = 0;
                    double diffD = 0;
                    double diffDW = 0;
                    double maxD = -999;
                    double minD = 999;
                    double maxW = -999;
                    double minW = 999;
                    double clearAtm = 0;
                    int num = 0;
                    string line;
                    while ((line = srAtm.ReadLine()) != null)
                    {
                        string[] words = line.Split(',');
                        // Residuals of the corrected temperature and humidity from the seasonal
                        // base. Subtracting the hourly cycle as well leaves the daily shift, which
                        // diffD and diffDW accumulate.
                        double dbtr = double.Parse(words[8]) - dbtBase[j];
                        double hrtr = double.Parse(words[9]) - hrBase[j];
                        diffD += dbtr - dbt[j % 24];
                        diffDW += hrtr - hrt[j % 24];

                        double sumCoef;
                        double atmr;
                        atmr = double.Parse(words[10]);

                        if (atmr != 0)
                        {
                            // The expected deviation is radBase plus the cloud-10 profile weighted
                            // by ccBase and the other profile weighted by 1 − ccBase. For example,
                            // a weight of 0.57 with profiles 0.5 and 0.4 gives 0.57·0.5 + 0.43·0.4
                            // = 0.457.
                            sumCoef = ccBase[j] * cc10[dt.Hour] + (1 - ccBase[j]) * cc00[dt.Hour];
                            if (int.Parse(words[11]) == 10)
                                clearAtm += atmr - (radBase[j] + sumCoef);
                            else
                                clearAtm += atmr - (radBase[j] + sumCoef);
                            num++;
                        }

                        maxD = Math.Max(dbtr, maxD);
                        minD = Math.Min(dbtr, minD);
                        maxW = Math.Max(hrtr, maxW);
                        minW = Math.Min(hrtr, minW);

                        // At hour 23 the day closes. The mean shifts divide by 24, the range
                        // ratios divide the day's max − min by the constants above (a range of
                        // 7.626 over 5.084 gives 1.5), and clearAtm divides by the count of hours
                        // with transmissivity.
                        if (dt.Hour == 23)
                        {
                            swSW.Write(dt.ToShortDateString() + ",");
                            swSW.Write((clearAtm / num) + ",");
                            swSW.Write((diffD / 24) + ",");
                            swSW.Write(((maxD - minD) / diffMaxMinDB) + ",");
                            swSW.Write((diffDW / 24) + ",");
                            swSW.Write((maxW - minW) / diffMaxMinW);

                            swSW.WriteLine();

                            // 再び最大差と最小差
                            diffD = 0;
                            diffDW = 0;
                            maxD = -999;
                            minD = 999;
                            maxW = -999;
                            minW = 999;
                            clearAtm = num = 0;
                        }

                        j++;
                        if (j == 365 * 24)
                            j = 0;
                        dt = dt.AddHours(1);
                        if (dt.Month == 2 && dt.Day == 29)
                            dt = dt.AddDays(1);
                    }
                }
            }
        }

        private static void removeRandom()
        {
            // These are fixed regression factors. dbtShift and hrtShift shift the daily mean
            // temperature and humidity in proportion to the day's transmissivity deviation.
            // dbtSwing and dbtSwingBase scale the daily temperature swing as dbtSwing·dev +
            // dbtSwingBase. hrtSwing = 0 and hrtSwingBase = 1 leave the humidity swing at its
            // plain hourly shape.
            double dbtShift = 0.723;
            double dbtSwing = 1.346;
            double dbtSwingBase = 1.343;
            double hrtShift = -2.034;

            double hrtSwing = 0d;
            double hrtSwingBase = 1d;


            double[] dbtDay;
            double[] hrDay;
            double[] radDay;
            double[] ccDay;

            // Seasonal daily series and 24-hour profiles from the Fourier fits; in the first pass
            // below, the first splined base supplies only ccBase.
            makeDailyDataWithFFT(out dbtDay, out hrDay, out radDay, out ccDay);

            double[] dbtHour;
            double[] hrHour;
            double[] radHour;
            double[] cc10Hour;
            double[] cc00Hour;

            makeHourlyDataWithFFT(out dbtHour, out hrHour, out radHour, out cc10Hour, out cc00Hour);

            double[] dbtBase;
            double[] hrBase;
            double[] radBase;
            double[] ccBase;

            interpolate365Data(dbtDay, hrDay, radDay, ccDay,
                out dbtBase, out hrBase, out radBase, out ccBase);

            List<double> dailyDev = new List<double>();

            using (StreamReader srOrigin = new StreamReader("outH_Rad_Trend.csv",
                Encoding.GetEncoding("Shift_JIS")))
            {
                // ヘッダーを除く．
                srOrigin.ReadLine();

                // Reading starts at 1982-01-01 00:00, the first row of outH_Rad_Trend.csv, and
                // skips February 29 as that file does.
                DateTime dt = new DateTime(1982, 1, 1, 0, 0, 0);

                double sumDev = 0;
                int num = 0;

                string line;

                int j2 = 0;
                while ((line = srOrigin.ReadLine()) != null)
                {
                    string[] words = line.Split(',');

                    double sumCoef;
                    double atmr;
                    atmr = double.Parse(words[10]);

                    // Zero transmissivity marks hours without a valid value, such as night or a
                    // failed solve, so those hours are left out of the daily mean. If a whole day
                    // has no valid hour, num stays 0 and sumDev / num gives NaN.
                    if (atmr != 0)
                    {
                        sumCoef = ccBase[j2] * cc10Hour[dt.Hour] + (1 - ccBase[j2]) * cc00Hour[dt.Hour];
                        // radDay is indexed by day (j2 / 24) while ccBase is indexed by hour. The
                        // deviation is the observed corrected transmissivity minus the seasonal
                        // value and the cloud-weighted hourly profile.
                        sumDev += atmr - (radDay[j2 / 24] + sumCoef);
                        num++;
                    }

                    if (dt.Hour == 23)
                    {
                        // Appends one entry per day, at hour 23.
                        dailyDev.Add(sumDev / num);
                        sumDev = num = 0;
                    }

                    j2++;
                    if (j2 == 365 * 24)
                        j2 = 0;

                    dt = dt.AddHours(1);
                    if (dt.Month == 2 && dt.Day == 29)
                        dt = dt.AddDays(1);
                }
            }

            // dayDev holds one mean transmissivity deviation per day across every year read, so it
            // is longer than 365. The daily arrays below wrap with i % 365 to reuse the same
            // seasonal value each year.
            double[] dayDev = dailyDev.ToArray();
            double[] dayDbt = new double[dayDev.Length];
            double[] dayHr = new double[dayDev.Length];
            double[] dayRad = new double[dayDev.Length];
            double[] dayCC = new double[dayDev.Length];

            for (int i = 0; i < dayDbt.Length; i++)
            {
                // Temperature and humidity are shifted by the day's deviation. For example, dayDev
                // = 0.1 raises temperature by 0.0723 and changes humidity by −0.2034.
                dayDbt[i] = dbtDay[i % 365] + dayDev[i] * dbtShift;
                dayHr[i] = hrDay[i % 365] + dayDev[i] * hrtShift;
                dayRad[i] = radDay[i % 365];
                dayCC[i] = ccDay[i % 365];
            }

            // The splined base now spans every day in dayDev, not just one year. That makes
            // dbtBase[j] valid for all j in the next loop, which does not wrap j.
            interpolate365Data(dayDbt, dayHr, dayRad, dayCC,
                out dbtBase, out hrBase, out radBase, out ccBase);

            for (int i = 0; i < dbtBase.Length; i++)
            {
                int daily = i / 24;
                int hourly = i % 24;

                // Adds the daily cycle scaled by that day's deviation. Example: dayDev = 0.1 gives
                // a temperature swing factor of 1.346·0.1 + 1.343 = 1.4776.
                dbtBase[i] += dbtHour[hourly] * (dbtSwing * dayDev[daily] + dbtSwingBase);
                hrBase[i] += hrHour[hourly] * (hrtSwing * dayDev[daily] + hrtSwingBase);
            }

            // random.csv pairs each observed hour with its modelled base S(t) and residuals I(t).
            // The columns are date, hour, observed temperature, humidity and transmissivity, then
            // three base values and four residuals.
            using (StreamWriter swRandom = new StreamWriter("random.csv", false, Encoding.GetEncoding("Shift_JIS")))
            {
                using (StreamReader srOrigin = new StreamReader("outH_Rad_Trend.csv",
                   Encoding.GetEncoding("Shift_JIS")))
                {
                    srOrigin.ReadLine();

                    swRandom.WriteLine("日付,時刻,乾球温度,絶対湿度,大気透過率," +
                        "乾球温度S(t),絶対湿度S(t),大気透過率S(t)," +
                        "乾球温度I(t),絶対湿度I(t),大気透過率I(t)1,大気透過率I(t)2");

                    int j = 0;
                    // 1月1日から何時間目か
                    DateTime dt = new DateTime(1982, 1, 1, 0, 0, 0);
                    string line;
                    while ((line = srOrigin.ReadLine()) != null)
                    {
                        string[] words = line.Split(',');

                        double dbt = double.Parse(words[8]);
                        double h = double.Parse(words[9]);
                        double atm = double.Parse(words[10]);

                        double atmH = 0;
                        double atmR = 0;
                        if (atm != 0)
                        {
                            // atmH uses the cloud-10 profile when the hour's cloud reading is 10
                            // and the other profile otherwise, while atmR mixes both profiles by
                            // ccBase. Hours with zero transmissivity keep both at 0, so their
                            // residuals are 0.
                            if (int.Parse(words[11]) == 10)
                                atmH = (radBase[j] + cc10Hour[j % 24]);
                            else
                                atmH = (radBase[j] + cc00Hour[j % 24]);

                            double sumCoef = ccBase[j] * cc10Hour[dt.Hour] + (1 - ccBase[j]) * cc00Hour[dt.Hour];
                            atmR = radBase[j] + sumCoef;
                        }


                        swRandom.Write(dt.ToShortDateString() + ",");
                        swRandom.Write(dt.Hour + ",");
                        swRandom.Write(dbt + ",");
                        swRandom.Write(h + ",");
                        swRandom.Write(atm + ",");

                        swRandom.Write(dbtBase[j] + ",");
                        swRandom.Write(hrBase[j] + ",");
                        swRandom.Write(atmH + ",");

                        swRandom.WriteLine((dbt - dbtBase[j]) + "," + (h - hrBase[j]) + "," +
                            (atm - atmH) + "," + (atm - atmR));

                        // j is not wrapped because the rebuilt base holds one entry for every hour
                        // of every day read.
                        j++;

                        dt = dt.AddHours(1);
                        if (dt.Month == 2 && dt.Day == 29)
                            dt = dt.AddDays(1);
                    }
                }
            }


            // Summarises random.csv in blocks of 24 rows: daily means of the observed values and
            // residuals, plus the spread of the hourly temperature and humidity residuals.
            using (StreamWriter swDay = new StreamWriter("random_daily.csv", false, Encoding.GetEncoding("Shift_JIS")))
            {
                using (StreamReader srOrigin = new StreamReader("random.csv",
                    Encoding.GetEncoding("Shift_JIS")))
                {
                    srOrigin.ReadLine();

                    swDay.WriteLine("日付,乾球温度,絶対湿度,大気透過率,乾球温度I(t),絶対湿度I(t),大気透過率I(t)1,大気透過率I(t)2,乾球温度I(t)標準偏差,絶対湿度I(t)標準偏差");

                    double[] dbt = new double[24];
                    double[] h = new double[24];

                    int num = 0;
                    double sumDBT = 0;
                    double sumW = 0;
                    double sumAT = 0;
                    double sumDBTS = 0;
                    double sumWS = 0;
                    double sumAT1S = 0;
                    double sumAT2S = 0;
                    int j = 0;
                    string line;
                    while ((line = srOrigin.ReadLine()) != null)
                    {
                        string[] words = line.Split(',');
                        sumDBT += double.Parse(words[2]);
                        sumW += double.Parse(words[3]);


                        sumDBTS += double.Parse(words[8]);
                        dbt[j] = double.Parse(words[8]);

                        sumWS += double.Parse(words[9]);
                        h[j] = double.Parse(words[9]);

                        // 大気透過率のある時刻
                        if (double.Parse(words[4]) != 0)
                        {
                            // The transmissivity means use only hours with nonzero observed
                            // transmissivity, counted in num.
                            sumAT += double.Parse(words[4]);
                            sumAT1S += double.Parse(words[10]);
                            sumAT2S += double.Parse(words[11]);
                            num++;
                        }


                        j++;
                        if (j == 24)
                        {
                            // sumDBTS and sumWS are turned into daily means first, so the spread
                            // below is taken around them.
                            sumDBTS /= 24;
                            sumWS /= 24;

                            double stdDev1 = 0;
                            double stdDev2 = 0;
                            for (int k = 0; k < 24; k++)
                            {
                                stdDev1 += (dbt[k] - sumDBTS) * (dbt[k] - sumDBTS);
                                stdDev2 += (h[k] - sumWS) * (h[k] - sumWS);
                            }
                            // Population standard deviation over the 24 hours, dividing by 24
                            // rather than 23.
                            stdDev1 = Math.Sqrt(stdDev1 / 24);
                            stdDev2 = Math.Sqrt(stdDev2 / 24);

                            swDay.Write(words[0] + ",");
                            swDay.Write((sumDBT / 24) + ",");
                            swDay.Write((sumW / 24) + ",");
                            swDay.Write((sumAT / num) + ",");
                            swDay.Write(sumDBTS + ",");
                            swDay.Write(sumWS + ",");
                            swDay.Write((sumAT1S / num) + ",");
                            swDay.Write((sumAT2S / num) + ",");
                            swDay.Write(stdDev1 + ",");

                            swDay.WriteLine(stdDev2 + ",");

                            sumAT = num = 0;
                            sumAT1S = sumAT2S = 0;

                            sumDBT = sumW = 0;
                            sumDBTS = sumWS = 0;
                            j = 0;
                        }
                    }
                }
            }

            // Averages the daily residual spreads by day of year over the later years and writes
            // them to random_STD.csv.
            using (StreamWriter swDevi = new StreamWriter("random_STD.csv", false, Encoding.GetEncoding("Shift_JIS")))
            {
                using (StreamReader srOrigin = new StreamReader("random_daily.csv",
                    Encoding.GetEncoding("Shift_JIS")))
                {
                    // Skips the header and the first 9 years of days; with 1982–1999 in the
                    // source, the years 1991–1999 remain.
                    srOrigin.ReadLine();

                    // 9年スキップして．
                    for (int i = 0; i < 9 * 365; i++)
                        srOrigin.ReadLine();

                    int j = 0;
                    double[] devi1 = new double[365];
                    double[] devi2 = new double[365];

                    int year = 0;
                    string line;
                    while ((line = srOrigin.ReadLine()) != null)
                    {
                        string[] words = line.Split(',');

                        devi1[j] += double.Parse(words[8]);
                        devi2[j] += double.Parse(words[9]);

                        j++;

                        // year counts the completed 365-day blocks and is the divisor used below.
                        if (j == 365)
                        {
                            j = 0;
                            year++;
                        }
                    }

                    swDevi.WriteLine("日にち,乾球温度標準偏差,絶対湿度標準偏差");
                    for (int i = 0; i < 365; i++)
                    {
                        swDevi.WriteLine((i + 1) + "," + (devi1[i] / year) + "," + (devi2[i] / year));
                    }
                }
            }
        }

        /// <summary>
        /// Turns the day rows of Unryo00And10.csv into training rows for autoregressive fits of
        /// order 1–7 on the hourly transmissivity residuals, writing one file per order under
        /// ARData.
        /// </summary>
        private static void makeARData_CC()
        {
            //-------------------------------------------
            // 変数宣言
            //-------------------------------------------
            StreamWriter[] swCC = new StreamWriter[7];
            // ARモデルの出力ファイルを初期化する．
            for (int i = 0; i < swCC.Length; i++)
                swCC[i] = new StreamWriter("ARData\\ARData_CC" + (i + 1) + ".csv", false,
                         Encoding.GetEncoding("Shift_JIS"));

            //-------------------------------------------
            // 処理開始
            //-------------------------------------------
            using (StreamWriter swAllCC = new StreamWriter("ARData_CC.csv", false,
                         Encoding.GetEncoding("Shift_JIS")))
            {
                using (StreamReader srAllCC = new StreamReader("Unryo00And10.csv",
                      Encoding.GetEncoding("Shift_JIS")))
                {
                    string line;
                    while ((line = srAllCC.ReadLine()) != null)
                    {
                        string[] words = line.Split(',');

                        // start and end bound the run of non-blank residual cells in the day; the
                        // blanks are the single spaces that selectCC writes for hours without a
                        // residual.
                        int start = 0;
                        int end = 0;

                        // 始点を求める．
                        for (int i = 1; i < words.Length; i++)
                        {
                            if (words[i] != " ")
                            {
                                start = i;
                                break;
                            }
                        }



                        // The backward scan starts at words.Length − 2, so the last field of the
                        // row is not considered.
                        for (int i = words.Length - 2; 0 < i; i--)
                        {
                            if (words[i] != " ")
                            {
                                end = i;
                                break;
                            }
                        }

                        // The order is capped both by the length of the run and by the number of
                        // files. For example, start = 8 and end = 16 give limit = min(8, 7) = 7.
                        int limit = Math.Min(end - start, swCC.Length);

                        // j = ARモデルのパラメータ数
                        for (int j = 1; j < limit + 1; j++)
                        {
                            StreamWriter sw = swCC[j - 1];

                            // k　何個のarモデルのパラメータがあるか．
                            int max = limit - j + 1;
                            // For order j, each of the limit − j + 1 rows starts at words[end − k]
                            // and steps back j cells, so each row is a target followed by its j
                            // lags. With end = 16, limit = 7 and j = 6, the rows are words[16…10]
                            // and words[15…9].
                            for (int k = 0; k < max; k++)
                            {
                                for (int i = 0; i <= j; i++)
                                {
                                    if (i == 0)
                                        sw.Write(words[end - k - i]);
                                    else
                                        sw.Write("," + words[end - k - i]);
                                }
                                sw.WriteLine();
                            }
                        }
                    }
                }
            }

            // The writers were opened outside a using block, so they are closed here, which
            // flushes them.
            for (int i = 0; i < swCC.Length; i++)
                swCC[i].Close();

        }

        private static void makeARModel_CC()
        {

            // Readers for ARData_CC1.csv to ARData_CC7.csv, indexed by order − 1.
            StreamReader[] srCC = new StreamReader[7];
            // ARの読み込み
            for (int i = 0; i < srCC.Length; i++)
                srCC[i] = new StreamReader("ARData\\ARData_CC" + (i + 1) + ".csv",
                      Encoding.GetEncoding("Shift_JIS"));

            // e and be are passed by ref to LeastSquareFit on each fit.
            double e = 0;
            double be = 0;

            using (StreamWriter swParam = new StreamWriter("ARData\\Param_CC.csv",
                  false, Encoding.GetEncoding("Shift_JIS")))
            {
                // Only order 6 is fitted here. Reader i − 1 is ARData_CC6.csv, whose rows have
                // seven values: the target in words[0], then its six lags in words[1…6] as the
                // regressors.
                for (int i = 6; i < 7; i++)
                {
                    var listY = new List<double>();

                    var listX = new List<double[]>();

                    string line;
                    while ((line = srCC[i - 1].ReadLine()) != null)
                    {
                        string[] words = line.Split(',');

                        listY.Add(double.Parse(words[0]));

                        double[] ar = new double[i];
                        for (int j = 0; j < ar.Length; j++)
                            ar[j] = double.Parse(words[j + 1]);

                        listX.Add(ar);
                    }

                    double[] v = listY.ToArray();

                    // Design matrix with one row per sample and one column per lag, copied from
                    // listX; v holds the targets in the same order.
                    var matrix = new double[v.Length, i];

                    for (int j = 0; j < matrix.GetLength(0); j++)
                    {
                        for (int k = 0; k < i; k++)
                        {
                            matrix[j, k] = listX[j][k];
                        }
                    }

                    // Least-squares fit of the targets v on the lag matrix.
                    double[] a = LinearAlgebra.LeastSquareFit(v, matrix, ref e, ref be);
                }
            }

            // The readers are closed here because they were not opened in a using block.
            for (int i = 0; i < srCC.Length; i++)
                srCC[i].Close();
        }

        private static void makeVARInputs()
        {
            // Three-harmonic yearly Fourier series, built the same way as in makeDailyDataWithFFT,
            // that scale the temperature and humidity residuals; at t = 0, trend1 = 1.5794 +
            // 0.4146 + 0.0894 = 2.0834.
            double[] trend1C = { 1.5794, 0.4146, 0.0894 };
            double[] trend1S = { 0, -0.0883, 0.1445 };

            double[] trend2C = { 0.9420, -0.3845, -0.0669 };
            double[] trend2S = { 0, 0.3613, -0.0884 };


            double[] dailyTrend1 = new double[365];
            double[] dailyTrend2 = new double[365];

            // 365日データから１年を作り出すための式の出力
            // trend1 = dbt
            // trend2 = 絶対湿度
            for (int i = 0; i < trend1C.Length; i++)
            {
                double p = 2 * Math.PI * i / 365.0;
                for (int t = 0; t < 365; t++)
                {
                    double cos = Math.Cos(p * t);
                    double sin = Math.Sin(p * t);
                    dailyTrend1[t] += trend1C[i] * cos - trend1S[i] * sin;
                    dailyTrend2[t] += trend2C[i] * cos - trend2S[i] * sin;
                }
            }


            // Splines the 365 daily values to 8760 hourly ones, wrapping the year at both ends.
            dailyTrend1 = interpolateDailyData(dailyTrend1);
            dailyTrend2 = interpolateDailyData(dailyTrend2);

            using (StreamWriter swHourly = new StreamWriter("random2.csv", false, Encoding.GetEncoding("Shift_JIS")))
            {
                using (StreamReader srRandom = new StreamReader("random.csv",
                    Encoding.GetEncoding("Shift_JIS")))
                {
                    swHourly.WriteLine("日付,時刻,乾球温度,絶対湿度,乾球温度標準偏差調整,絶対湿度標準偏差調整");

                    srRandom.ReadLine();

                    int j = 0;
                    string line;
                    while ((line = srRandom.ReadLine()) != null)
                    {
                        string[] words = line.Split(',');

                        // Divides each hourly residual by that hour's seasonal value; near the
                        // start of the year, a residual of 1.0 becomes roughly 1 / 2.08 ≈ 0.48.
                        double dbt = double.Parse(words[8]) / dailyTrend1[j];
                        double h = double.Parse(words[9]) / dailyTrend2[j];

                        swHourly.WriteLine(words[0] + "," + words[1] + "," + words[8]
                            + "," + words[9] + "," + dbt + "," + h);

                        // j wraps every 8760 rows, so each year reuses the same curve.
                        j++;
                        if (j == 365 * 24)
                            j = 0;

                    }
                }
            }
        }

        private static void makeARResidual()
        {

            // Row coefficients are ordered by lag as dbt(t−1), h(t−1), dbt(t−2), h(t−2), dbt(t−3),
            // h(t−3). dbtParam predicts temperature and hrtParam predicts humidity.
            double[] dbtParam = {
               1.1385,
               0.0719,
               -0.0936,
               0.0080,
               -0.0980,
               -0.0268
            };

            double[] hrtParam = {
             0.0176,
             1.0087,
             0.0233,
             -0.0456,
            -0.0274,
            -0.0089
            };

            using (StreamWriter residualDBT = new StreamWriter("randomRemainDBT.csv", false,
                     Encoding.GetEncoding("Shift_JIS")))
            {
                using (StreamWriter residualhumidity = new StreamWriter("randomRemainHRT.csv", false,
                            Encoding.GetEncoding("Shift_JIS")))
                {
                    using (StreamReader srRandom = new StreamReader("random.csv",
                        Encoding.GetEncoding("Shift_JIS")))
                    {
                        // Skips the header, then all but the last 3 hours of the first 9 years, so
                        // reading starts 3 hours before 1991-01-01 and those 3 hours supply the
                        // lags for its first hour.
                        srRandom.ReadLine();

                        // 9年分から3時間分を除いて読み飛ばす．
                        for (int i = 0; i < 365 * 24 * 9 - 3; i++)
                            srRandom.ReadLine();

                        // Sized for 9 years plus the 3 lead-in hours, which is exactly what
                        // remains of a random.csv covering 18 years.
                        double[] dbt = new double[365 * 24 * 9 + 3];
                        double[] h = new double[365 * 24 * 9 + 3];

                        string line;
                        int j = 0;
                        while ((line = srRandom.ReadLine()) != null)
                        {
                            string[] words = line.Split(',');
                            dbt[j] = double.Parse(words[8]);
                            h[j] = double.Parse(words[9]);

                            j++;
                        }

                        // Runs from the last hour back to index 3, so that when hour i is replaced
                        // by its residual, hours i−1 to i−3 still hold the read values; a forward
                        // loop would feed residuals back in as lags. Indexes 0–2 are the lead-in
                        // hours and stay unchanged.
                        for (int i = dbt.Length - 1; 2 < i; i--)
                        {
                            dbt[i] -= dbt[i - 1] * dbtParam[0] + h[i - 1] * dbtParam[1]
                                + dbt[i - 2] * dbtParam[2] + h[i - 2] * dbtParam[3]
                                + dbt[i - 3] * dbtParam[4] + h[i - 3] * dbtParam[5];

                            h[i] -= dbt[i - 1] * hrtParam[0] + h[i - 1] * hrtParam[1]
                                + dbt[i - 2] * hrtParam[2] + h[i - 2] * hrtParam[3]
                                + dbt[i - 3] * hrtParam[4] + h[i - 3] * hrtParam[5];
                        }

                        // ここから9年の分を出す．
                        for (int i = 0; i < 365; i++)
                        {
                            residualDBT.Write(i + ",");
                            residualhumidity.Write(i + ",");

                            for (int k = 0; k < 9; k++)
                            {
                                for (int p = 0; p < 24; p++)
                                {
                                    // The +3 skips the lead-in hours, k selects the year and i the
                                    // day, so each output row holds one day of the year across 9
                                    // years: 216 values.
                                    residualDBT.Write(dbt[k * 365 * 24 + i * 24 + p + 3] + ",");
                                    residualhumidity.Write(h[k * 365 * 24 + i * 24 + p + 3] + ",");
                                }
                            }

                            residualDBT.WriteLine();
                            residualhumidity.WriteLine();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Generates 20 years of hourly weather and processes it like the observed data, writing
        /// transmissivity rows to TestResult.csv and daily cloud labels to UnryoDay2.csv.
        /// </summary>
        private static void test()
        {
            DateTime dt = new DateTime(1981, 1, 1, 0, 0, 0);

            Sun sun = new Sun(43.0000, 3.5, 0, 141.0000, 19.9, 0, 135, 0, 0);

            double[] dbtDay;
            double[] waterDay;
            double[] radDay;
            bool[] ccDay;

            // Seeded by the current millisecond, so separate runs usually produce different
            // weather.
            Popolo.Weather.RandomWeather.MakeWeather(
                DateTime.Now.Millisecond, Popolo.Weather.RandomWeather.Location.Sapporo,
                20, out dbtDay, out waterDay, out radDay, out ccDay);

            using (StreamWriter swResult = new StreamWriter("TestResult.csv", false,
                Encoding.GetEncoding("Shift_JIS")))
            {
                using (StreamWriter swDay = new StreamWriter("UnryoDay2.csv", false,
                    Encoding.GetEncoding("Shift_JIS")))
                {
                    swResult.WriteLine("日付,時刻,乾球温度[C], " +
                           "絶対湿度[g/kg], 水平面全天日射[W/m2],大気圏外水平面日射[W/m2], " +
                           "sin(太陽高度)[-], 計算成功[-], 大気透過率[-], 雲量");

                    sun.Update(dt);
                    DateTime sunSet;
                    DateTime sunRise;

                    sunSet = sun.GetSunSetTime();
                    sunRise = sun.GetSunRiseTime();

                    for (int i = 0; i < dbtDay.Length; i++)
                    {
                        // At the first hour of each day, the 24 hourly flags decide the label: all
                        // true gives 0, all false gives 10, and any mix gives 5, the same three
                        // values used in UnryoDay.csv.
                        if (i % 24 == 0)
                        {
                            bool unchanged = true;
                            bool firstClear = ccDay[i];
                            for (int j = 1; j < 24; j++)
                                if (firstClear != ccDay[i + j])
                                    unchanged = false;

                            int dayCC;

                            if (!unchanged)
                                dayCC = 5;
                            else if (firstClear)
                                dayCC = 0;
                            else
                                dayCC = 10;

                            swDay.WriteLine(dt.ToShortDateString() + "," + dayCC);
                        }

                        // Refreshes sunrise and sunset whenever the date changes, as in
                        // makeAtmosTrans.
                        if (!(sunSet.Day == dt.Day))
                        {
                            sun.Update(dt);

                            sunSet = sun.GetSunSetTime();
                            sunRise = sun.GetSunRiseTime();
                        }

                        swResult.Write(dt.ToShortDateString() + "," + dt.Hour + ","
                                        + dbtDay[i] + "," + waterDay[i] + "," +
                                        radDay[i] + ",");

                        if (sunRise.AddMinutes(60) < dt && dt < sunSet.AddMinutes(-60))
                        {
                            sun.Update(dt);
                            double sinH = Math.Sin(sun.Altitude);
                            double exRadiation = sun.GetExtraterrestrialRadiation();

                            bool success;

                            // The generated radiation is passed in as it is, without the division
                            // applied to outH.csv in makeAtmosTrans.
                            double atmTrans = getATMTrans(sinH, exRadiation, radDay[i], out success);

                            swResult.Write(exRadiation * sinH + "," +
                                Math.Sin(sun.Altitude) + "," + success.ToString() +
                                "," + atmTrans + ", ");
                        }
                        else
                        {
                            swResult.Write("0,0,0,0,");
                        }

                        int hourCC;
                        // A true flag is written as cloud 0 and a false flag as cloud 10.
                        if (ccDay[i])
                            hourCC = 0;
                        else
                            hourCC = 10;

                        swResult.WriteLine(hourCC);

                        // 常に一時間経過させる．
                        dt = dt.AddHours(1);

                        // 閏日は飛ばす．
                        if (dt.Month == 2 && dt.Day == 29)
                        {
                            // Writes a row for February 29 with label 0 before skipping that date,
                            // so UnryoDay2.csv keeps one line per calendar day, like UnryoDay.csv,
                            // whose leap-day lines other steps read and drop.
                            swDay.WriteLine(dt.ToShortDateString() + ",0" );

                            dt = dt.AddDays(1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 日データを時刻データにスプライン補間する．
        /// </summary>
        /// <param name="dailyData">日データ</param>
        /// <returns>時刻データ</returns>
        private static double[] interpolateDailyData(double[] dailyData)
        {
            // Uses the same padding and knots as interpolate365Data for a single series: day k
            // sits at hour 12 + 24k, the year wraps at both ends, and the result holds one value
            // per hour, 24 per day.
            double[] data = new double[dailyData.Length + 2];
            dailyData.CopyTo(data, 1);
            data[0] = data[data.Length - 2];
            data[data.Length - 1] = data[1];

            double[] x = new double[dailyData.Length + 2];
            double[] hours = new double[dailyData.Length * 24];
            for (int i = 0; i < x.Length; i++)
                x[i] = -12 + 24 * i;
            for (int i = 0; i < hours.Length; i++)
                hours[i] = i;

            double[] parameters = CubicSpline.GetParameters(x, data);
            return CubicSpline.Interpolate(x, data, parameters, hours);
        }
    } // class

} // namespace
