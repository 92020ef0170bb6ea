using System;

namespace LPWASInterface
{
	/// <summary>
	/// contains array of values for one row
	/// </summary>
	public class ddmbRow
	{
		/// <summary>
		/// constructor using an array of ddmbValues
		/// </summary>
		/// <param name="values">array of ddmbValues</param>
		public ddmbRow(ddmbValue[] values)
		{
			// The array is kept by reference, so later changes by the caller show up in this row.
			ddmbValues = values;
		} // constructor ddmbRow

		/// <summary>
		/// constructor using an array of Strings
		/// </summary>
		/// <param name="values">array of Strings</param>
		public ddmbRow(String[] values)
		{
			// Each string is wrapped in a ddmbValue with Changed false; a null array throws here.
			ddmbValue[] v = new ddmbValue[values.Length];

			for (int i=0; i< v.Length; i++)
			{
				v[i] = new ddmbValue(values[i]);
			}
			ddmbValues = v;
		} // constructor ddmbRow

		ddmbValue[] ddmbValues;
		public ddmbValue[] Values
		{
			get { return ddmbValues; }
			set { ddmbValues = value; }
		}

	} // class ddmbRow
} // namespace LPWASInterface
