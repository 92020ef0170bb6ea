using System;

namespace LPWASInterface
{
	/// <summary>
	/// contains values, changed flag for each column (TD)
	/// </summary>
	public class ddmbValue
	{
		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="value">cell value</param>
		public ddmbValue(String value)
		{
			sValue = value;
			bChanged = false;
		} // constructor ddmbValue

		private String sValue;
		public String Value
		{
			get { return sValue; }
			set
			{
				// Changed becomes true only when a non-null value is replaced by a different one.
				// Filling a null value does not count, and nothing here resets it to false.
				if ((sValue != null) && (sValue != value))
					bChanged = true;
				sValue = value;
			}
		} // value

		private bool bChanged;
		public bool Changed
		{
			get { return bChanged; }
		} // Changed
	} // class ddmbValue
} // namespace LPWASInterface
