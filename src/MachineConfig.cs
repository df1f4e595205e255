using System;
using System.Reflection;
using Excel;

namespace Engine
{
	/// <summary>
	/// Base of a machine's configuration, filled from the workbook's Machine sheet.
	/// </summary>
	public abstract class MachineConfig
	{
		/// <summary>
		/// One setting a row: column 0 names a public settable property, column 1 holds its value.
		/// Rows that name no such property go to CheckForSpecialConfigEntry; blank rows are skipped.
		/// </summary>
		public void PopulateMachineConfig(IExcelDataReader excelReader)
		{
			while (excelReader.Read()) {
				string name = excelReader.GetString(0);
				if (string.IsNullOrEmpty(name))
					continue;

				PropertyInfo property = GetType().GetProperty(name);
				Type type = (property != null && property.CanWrite) ? property.PropertyType : null;

				if (type == typeof(string))
					property.SetValue(this, excelReader.GetString(1));
				else if (type == typeof(int))
					property.SetValue(this, excelReader.GetInt32(1));
				else if (type == typeof(double))
					property.SetValue(this, excelReader.GetDouble(1));
				else if (type == typeof(float))
					property.SetValue(this, excelReader.GetFloat(1));
				else if (type == typeof(bool))
					property.SetValue(this, bool.Parse(excelReader.GetString(1)));
				else
					CheckForSpecialConfigEntry(excelReader);
			}
		}

		public virtual void CheckForSpecialConfigEntry(IExcelDataReader excelReader)
		{
		}
	}
}
