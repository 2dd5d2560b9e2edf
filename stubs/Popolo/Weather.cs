// Stands in for Popolo.Weather, which no registry here serves: only the members that the two
// RAD_CONVERT programs call. RandomWeather is a plain stand-in for Popolo's weather generator.
using System;

namespace Popolo.Weather
{
    /// <summary>The sun seen from a site, in local standard time.</summary>
    public class Sun
    {
        private readonly double latitude; //rad
        private readonly double longitudeOffset; //hours that local solar time runs ahead of the standard meridian
        private DateTime current;
        private double declination; //rad
        private double equationOfTime; //hours

        /// <summary>Solar altitude [rad] at the time of the last Update; negative below the horizon.</summary>
        public double Altitude { get; private set; }

        public Sun(double latitudeDegree, double latitudeMinute, double latitudeSecond,
            double longitudeDegree, double longitudeMinute, double longitudeSecond,
            double standardLongitudeDegree, double standardLongitudeMinute, double standardLongitudeSecond)
        {
            latitude = (latitudeDegree + latitudeMinute / 60 + latitudeSecond / 3600) * Math.PI / 180;
            double longitude = longitudeDegree + longitudeMinute / 60 + longitudeSecond / 3600;
            double standardLongitude = standardLongitudeDegree + standardLongitudeMinute / 60 + standardLongitudeSecond / 3600;
            longitudeOffset = (longitude - standardLongitude) / 15;
        }

        /// <summary>Moves the sun to the given local standard time.</summary>
        public void Update(DateTime time)
        {
            current = time;
            //Spencer (1971): declination and equation of time from the day angle
            double g = 2 * Math.PI * (time.DayOfYear - 1 + (time.TimeOfDay.TotalHours - 12) / 24) / 365;
            declination = 0.006918 - 0.399912 * Math.Cos(g) + 0.070257 * Math.Sin(g)
                - 0.006758 * Math.Cos(2 * g) + 0.000907 * Math.Sin(2 * g)
                - 0.002697 * Math.Cos(3 * g) + 0.00148 * Math.Sin(3 * g);
            equationOfTime = 229.18 / 60 * (0.000075 + 0.001868 * Math.Cos(g) - 0.032077 * Math.Sin(g)
                - 0.014615 * Math.Cos(2 * g) - 0.040849 * Math.Sin(2 * g));
            double hourAngle = (time.TimeOfDay.TotalHours + longitudeOffset + equationOfTime - 12) * Math.PI / 12;
            Altitude = Math.Asin(Math.Sin(latitude) * Math.Sin(declination)
                + Math.Cos(latitude) * Math.Cos(declination) * Math.Cos(hourAngle));
        }

        /// <summary>Sunrise on the day of the last Update.</summary>
        public DateTime GetSunRiseTime()
        {
            return current.Date.AddHours(12 - longitudeOffset - equationOfTime - getHalfDayLength());
        }

        /// <summary>Sunset on the day of the last Update.</summary>
        public DateTime GetSunSetTime()
        {
            return current.Date.AddHours(12 - longitudeOffset - equationOfTime + getHalfDayLength());
        }

        /// <summary>Extraterrestrial normal irradiance [W/m2] on the day of the last Update.</summary>
        public double GetExtraterrestrialRadiation()
        {
            return 1367 * (1 + 0.033 * Math.Cos(2 * Math.PI * current.DayOfYear / 365));
        }

        /// <summary>Hours from solar noon to sunset, where the altitude is 0.</summary>
        private double getHalfDayLength()
        {
            return Math.Acos(-Math.Tan(latitude) * Math.Tan(declination)) * 12 / Math.PI;
        }
    }

    /// <summary>
    /// A plain stand-in for Popolo's stochastic weather generator: hourly weather of years of 8760
    /// hours from 1 January 00:00, with no 29 February. The same seed gives the same series.
    /// </summary>
    public static class RandomWeather
    {
        public enum Location { Tokyo, Sapporo }

        /// <param name="dryBulbTemperature">[C]</param>
        /// <param name="humidityRatio">absolute humidity [g/kg]</param>
        /// <param name="globalHorizontalRadiation">[W/m2]</param>
        /// <param name="clear">true on clear days, false on overcast ones, for whole days</param>
        public static void MakeWeather(int seed, Location location, int years,
            out double[] dryBulbTemperature, out double[] humidityRatio,
            out double[] globalHorizontalRadiation, out bool[] clear)
        {
            bool sapporo = location == Location.Sapporo;
            Sun sun = sapporo ? new Sun(43, 3.5, 0, 141, 19.9, 0, 135, 0, 0) : new Sun(35, 41, 0, 139, 46, 0, 135, 0, 0);
            double meanTemperature = sapporo ? 8.9 : 15.4;
            double temperatureSwing = sapporo ? 13 : 10.6;
            double meanHumidity = sapporo ? 7.5 : 9.3;
            double humiditySwing = sapporo ? 5.5 : 6.5;

            Random random = new Random(seed);
            dryBulbTemperature = new double[years * 8760];
            humidityRatio = new double[years * 8760];
            globalHorizontalRadiation = new double[years * 8760];
            clear = new bool[years * 8760];

            bool isClear = true;
            double transmissivity = 0;
            double temperatureNoise = 0;
            double humidityNoise = 0;
            for (int i = 0; i < dryBulbTemperature.Length; i++)
            {
                DateTime time = new DateTime(2001, 1, 1).AddHours(i % 8760);
                if (time.Hour == 0)
                {
                    //two-state chain: a clear day stays clear with 0.7, an overcast day stays overcast with 0.6
                    isClear = random.NextDouble() < (isClear ? 0.7 : 0.4);
                    transmissivity = (isClear ? 0.7 : 0.35) + 0.1 * (random.NextDouble() - 0.5);
                }
                clear[i] = isClear;

                //yearly cycle coldest and driest in late January, daily cycle warmest at 14:00
                double season = Math.Cos(2 * Math.PI * (time.DayOfYear - 20) / 365);
                double day = Math.Cos(2 * Math.PI * (time.Hour - 14) / 24);
                temperatureNoise = 0.95 * temperatureNoise + (random.NextDouble() - 0.5);
                humidityNoise = 0.95 * humidityNoise + 0.3 * (random.NextDouble() - 0.5);
                dryBulbTemperature[i] = meanTemperature - temperatureSwing * season + (isClear ? 4 : 2) * day + temperatureNoise;
                humidityRatio[i] = Math.Max(0.5, meanHumidity - humiditySwing * season + 0.3 * day + humidityNoise);

                //direct P^(1/sinH) and the diffuse share of the sky model that RAD_CONVERT inverts
                sun.Update(time);
                double sinH = Math.Sin(sun.Altitude);
                if (0 < sinH)
                {
                    double direct = Math.Pow(transmissivity, 1 / sinH);
                    double diffuse = (0.8672 + 0.7505 * sinH) * Math.Pow(transmissivity, 0.421 / sinH) * Math.Pow(1 - direct, 2.277);
                    globalHorizontalRadiation[i] = sun.GetExtraterrestrialRadiation() * sinH * (direct + diffuse / (1 + diffuse));
                }
            }
        }
    }
}
