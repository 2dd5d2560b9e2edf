// Stands in for Popolo.Numerics, which no registry here serves: only the members that the two
// RAD_CONVERT programs call.
using System;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;

namespace Popolo.Numerics
{
    /// <summary>Root finding.</summary>
    public static class Roots
    {
        /// <summary>A function whose root is sought.</summary>
        public delegate double ErrorFunction(double x);

        /// <summary>The root of function on [a, b], halving the interval until it is narrower
        /// than tolerance; function(a) and function(b) must differ in sign.</summary>
        public static double Bisection(double a, double b, double tolerance, ErrorFunction function)
        {
            double fa = function(a);
            while (tolerance < Math.Abs(b - a))
            {
                double middle = (a + b) / 2;
                double fm = function(middle);
                if (fm == 0)
                    return middle;
                if (Math.Sign(fm) == Math.Sign(fa))
                {
                    a = middle;
                    fa = fm;
                }
                else
                    b = middle;
            }
            return (a + b) / 2;
        }
    }

    /// <summary>Natural cubic spline.</summary>
    public static class CubicSpline
    {
        /// <summary>The second derivatives, at each knot, of the natural cubic spline through
        /// the points (x ascending).</summary>
        public static double[] GetParameters(double[] x, double[] y)
        {
            var spline = MathNet.Numerics.Interpolation.CubicSpline.InterpolateNaturalSorted(x, y);
            return x.Select(spline.Differentiate2).ToArray();
        }

        /// <summary>The spline given by the knots and their second derivatives, at each point of
        /// at.</summary>
        public static double[] Interpolate(double[] x, double[] y, double[] parameters, double[] at)
        {
            double[] values = new double[at.Length];
            for (int k = 0; k < at.Length; k++)
            {
                int i = Array.BinarySearch(x, at[k]);
                if (i < 0)
                    i = ~i - 1;
                i = Math.Clamp(i, 0, x.Length - 2);
                double h = x[i + 1] - x[i];
                double a = (x[i + 1] - at[k]) / h;
                double b = 1 - a;
                values[k] = a * y[i] + b * y[i + 1]
                    + ((a * a * a - a) * parameters[i] + (b * b * b - b) * parameters[i + 1]) * h * h / 6;
            }
            return values;
        }
    }

    /// <summary>Linear algebra.</summary>
    public static class LinearAlgebra
    {
        /// <summary>The coefficients a that minimise |y - x a|^2; residualSumOfSquares gets that
        /// minimum and rootMeanSquare the root-mean-square residual.</summary>
        public static double[] LeastSquareFit(double[] y, double[,] x,
            ref double residualSumOfSquares, ref double rootMeanSquare)
        {
            Matrix<double> matrix = Matrix<double>.Build.DenseOfArray(x);
            Vector<double> target = Vector<double>.Build.DenseOfArray(y);
            Vector<double> coefficients = matrix.QR().Solve(target);
            Vector<double> residual = target - matrix * coefficients;
            residualSumOfSquares = residual.DotProduct(residual);
            rootMeanSquare = Math.Sqrt(residualSumOfSquares / y.Length);
            return coefficients.ToArray();
        }
    }
}
