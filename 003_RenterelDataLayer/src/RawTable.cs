/*
 * Writes a table held in memory to a tab-separated text file: one line of field names, one of
 * field types, then one line per row, with each line ending in CRLF. Each cell is formatted by its
 * runtime type. DBNull becomes the word null, dates use ToXmlDate, decimals use DecimalToString,
 * booleans become 1 or 0, and strings and base64 byte arrays are escaped with EscapeCSV.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MelriNor;
using CommonTypes;

namespace Renterel.DataLayer
{
	public class RawTable
	{
		public List<string> FieldNames = new List<string>();
		public List<string> FieldTypes = new List<string>();
		public List<List<object>> Rows = new List<List<object>>();

		public void WriteToFile(string fileName)
		{
			// The false argument overwrites an existing file instead of appending to it.
			using (StreamWriter sw = new StreamWriter(fileName, false))
			{
				for (int i = 0; i < FieldNames.Count; i++)
				{
					sw.Write((i > 0 ? "\t" : "") + FieldNames[i]);
				}
				sw.Write("\r\n");
				for (int i = 0; i < FieldTypes.Count; i++)
				{
					sw.Write((i > 0 ? "\t" : "") + FieldTypes[i]);
				}
				sw.Write("\r\n");
				foreach (List<object> row in Rows)
				{
					// Each row is written with its own cell count, so a short row gives a line
					// with fewer columns than the header.
					for (int i = 0; i < row.Count; i++)
					{
						if (i > 0) sw.Write("\t");
						object value = row[i];

						// DBNull is tested first so that database nulls become the null marker
						// rather than falling through to ToString.
						if (value is DBNull)
						{
							sw.Write("null");
						}
						else if (value is DateTime)
						{
							sw.Write(((DateTime)value).ToXmlDate());
						}
						else if (value is decimal)
						{
							sw.Write(((decimal)value).DecimalToString());
						}
						else if (value is bool)
						{
							sw.Write((bool)value ? "1" : "0");
						}
						else if (value is string)
						{
							// formaat overeenkomstig Misc.EscapeCSV()
							sw.Write(((string)value).EscapeCSV());
						}
						else if (value is byte[])
						{
							// base64-encoded, naar string op te vangen
							sw.Write(Misc.EscapeCSV(Convert.ToBase64String((byte[])value)));
						}
						else
						{
							sw.Write(value.ToString());
						}
					}
					sw.Write("\r\n");
				}
				sw.Close();
			}
		}

	}
}
