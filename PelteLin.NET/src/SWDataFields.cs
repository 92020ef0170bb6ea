using System;
using System.Collections;

namespace PelteLin.NET
{
	/// <summary>
	/// The fields of one record, one per field definition of its collection.
	/// </summary>
	public class SWDataFields : ArrayList
	{
		private SWDataFieldDefs fFieldDefs;

		public SWDataFields(SWDataFieldDefs defs)
		{
			fFieldDefs = defs;
			foreach (SWDataFieldDef def in defs)
			{
				Add(new SWDataField(def));
			}
		}

		public new SWDataField this[int index]
		{
			get { return (SWDataField)base[index]; }
		}

		/// <summary> The named field, the case of the name aside; null when unknown </summary>
		public virtual SWDataField getByName(String sFieldname)
		{
			int i = fFieldDefs.indexOf(sFieldname);
			return (i >= 0 && i < Count) ? this[i] : null;
		}

		/// <summary> The primary key field, or null when the table has none </summary>
		public virtual SWDataField KeyField
		{
			get
			{
				SWDataFieldDef def = fFieldDefs.KeyField;
				return def == null ? null : this[def.Index];
			}
		}

		/// <summary> The value of the primary key as text; "" while the record has none </summary>
		public virtual String ID
		{
			get
			{
				SWDataField key = KeyField;
				return key == null ? "" : key.AsString;
			}
		}

		/// <summary> true when any field was changed since it was read or stored </summary>
		public virtual bool Changed
		{
			get
			{
				foreach (SWDataField field in this)
				{
					if (field.Changed)
						return true;
				}
				return false;
			}
		}
	}
}
