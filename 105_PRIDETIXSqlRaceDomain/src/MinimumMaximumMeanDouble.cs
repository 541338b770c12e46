namespace PRIDETIX.SqlRace.Domain
{
	using System;
	using SELNEVO.Core;

	/// <summary>
	///     Represents Minimum, Maximum and Mean values of a parameter or constant.
	/// </summary>
	public class MinimumMaximumMeanDouble
	{
		/// <summary>
		///     Initializes a new instance of the <see cref="MinimumMaximumMeanDouble" /> class.
		/// </summary>
		/// <param name="min">Minimum.</param>
		/// <param name="max">Maximum.</param>
		/// <param name="mean">Mean.</param>
		public MinimumMaximumMeanDouble(double min, double max, double mean)
		{
			Minimum = min;
			Maximum = max;
			Mean = mean;
		}

		/// <summary>
		///     Minimum value.
		/// </summary>
		public double Minimum { get; internal set; }

		/// <summary>
		///     Maximum value.
		/// </summary>
		public double Maximum { get; internal set; }

		/// <summary>
		///     Mean value.
		/// </summary>
		public double Mean { get; internal set; }

		/// <summary>
		///     Compared objects.
		/// </summary>
		/// <param name="obj">Object.</param>
		/// <returns>True if equal.</returns>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (!(obj is MinimumMaximumMeanDouble))
			{
				return false;
			}

			// The cast value calls the typed overload below.
			return this.Equals(obj as MinimumMaximumMeanDouble);
		}

		/// <summary>
		///     Compares to MinimumMaximumMeanDoubles.
		/// </summary>
		/// <param name="comparer">MinimumMaximumMeanDouble to compare</param>
		/// <returns>True if equal.</returns>
		public bool Equals(MinimumMaximumMeanDouble comparer)
		{
			if (comparer == null)
			{
				return false;
			}

			// Each field may differ by less than 0.000001 in absolute terms. For example, means of
			// 1.0000001 and 1.0000009 are equal, while 1.0 and 1.00001 are not.
			return Math.Abs(this.Minimum - comparer.Minimum) < 0.000001 &&
				Math.Abs(this.Maximum - comparer.Maximum) < 0.000001 && Math.Abs(this.Mean - comparer.Mean) < 0.000001;
		}

        /// <summary>
        /// String convert
        /// </summary>
        /// <returns>String rep.</returns>
        public override string ToString()
        {
            return string.Format("{0}, {1}, {2}", Minimum, Maximum, Mean);
        }

		/// <summary>
		///     Generates object hash code.
		/// </summary>
		/// <returns>Hash code.</returns>
		public override int GetHashCode()
		{
			return this.Minimum.GetHashCode() ^ this.Maximum.GetHashCode() ^ this.Mean.GetHashCode();
		}

		/// <summary>
		///     Populates minimum, maximum and mean for the data.
		/// </summary>
		/// <param name="parameterValues">Parameter where to extract min/max/mean from.</param>
		/// <param name="data">Minimum maximum mean data to populate</param>
		/// <returns>Minimum maximum mean data.</returns>
		public static MinimumMaximumMeanDouble[] Populate(ParameterValues parameterValues,
														  ref MinimumMaximumMeanDouble[] data)
		{
			// The length of the data array sets how many entries are filled. DataMin, DataMax and
			// Data must each be at least that long.
			for (int c = 0; c < data.Length; c++)
			{
				// The mean is taken as given from Data and is not computed here.
				data[c] = new MinimumMaximumMeanDouble(parameterValues.DataMin[c], parameterValues.DataMax[c], parameterValues.Data[c]);
			}

			// The array is filled in place and returned as the same instance.
			return data;
		}
	}
}
