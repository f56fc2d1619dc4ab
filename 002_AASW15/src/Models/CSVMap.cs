/*
 * Describes how one CSV column feeds one database field, and turns raw CSV text into the value
 * stored for it. The constructor sets a default date format for the DateTime field and the max
 * length for the chosen field. Property setters raise PropertyChanged only when the value really
 * changes. GetColumnDefinition builds a DataColumn that carries this map, and Eval converts each
 * cell into a DateTime or a length-limited string. Eval trims the cell first and reports problems
 * through an error id and details instead of throwing.
 */
using System;
using MITEVEX.J1Comm;
using MITEVEX.Lang.Core;
using System.ComponentModel;
using System.Data;
using System.Runtime.CompilerServices;
using MITEVEX.Utility.Core;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Models;
using System.Globalization;
using EllaLio.Core.Data.Attributes;
using AASW15.Models.Charts;
namespace AASW15.Models
{
	public class CSVMap : INotifyPropertyChanged,IBullet
	{
		DEALER_ENUM? _Dealer = null;
		e_DatabaseMappableFields _DatabaseColumn;
		string _CSVColumn;
		string? _Format;
		/// <summary>
		/// Trim settings for Eval; a TrimLength of zero turns trimming off, whatever TrimStartIndex
		/// holds.
		/// </summary>
		int _TrimStartIndex;
		int _TrimLength;
		int _MaxLengthDatabase;
		public CSVMap(DEALER_ENUM? dealer, e_DatabaseMappableFields databaseColumn, string cSVColumn)
		{
			_Dealer = dealer;
			_DatabaseColumn = databaseColumn;
			_CSVColumn = cSVColumn;
			// Only the DateTime field gets a default format; other fields keep a null Format,
			// which their string path never reads.
			if (_DatabaseColumn == e_DatabaseMappableFields.DateTime)
				_Format = "dd/MM/yyyy - HH:mm:ss";
			_TrimStartIndex = 0;
			_TrimLength = 0;
			// The max length is taken from the column given here. Setting DatabaseColumn
			// later updates it.
			_MaxLengthDatabase = _DatabaseColumn.GetMaxLength();
		}
		public e_DatabaseMappableFields DatabaseColumn
		{
			get => _DatabaseColumn;
			set
			{
				// Comparing first keeps assigning the same field from raising a change event or
				// recomputing the max length.
				if (_DatabaseColumn != value)
				{
					_DatabaseColumn = value;
					_MaxLengthDatabase = _DatabaseColumn.GetMaxLength();
					EventTrigger();
				}
			}
		}
		public string DatabaseColumnTrans => DatabaseColumnName(_Dealer, DatabaseColumn);
		public string CSVColumn
		{
			get => _CSVColumn;
			set
			{
				if (_CSVColumn != value)
				{
					_CSVColumn = value;
					EventTrigger();
				}
			}
		}
		public string? Format
		{
			get => _Format;
			set
			{
				if (_Format != value)
				{
					_Format = value;
					EventTrigger();
				}
			}
		}
		public int TrimStartIndex
		{
			get => _TrimStartIndex;
			set
			{
				if (_TrimStartIndex != value)
				{
					_TrimStartIndex = value;
					EventTrigger();
				}
			}
		}
		public int TrimLength
		{
			get => _TrimLength;
			set
			{
				if (_TrimLength != value)
				{
					_TrimLength = value;
					EventTrigger();
				}
			}
		}
		public string Description => CSVColumn;
		public string ForeColorHex =>"#888";
		public string MeasUnit => "";

		public event PropertyChangedEventHandler? PropertyChanged;

		/// <summary>
		/// The column is typed DateTime only for the DateTime field and string otherwise, matching
		/// what Eval returns. It is named through DatabaseColumnName.
		/// </summary>
		public DataColumn GetColumnDefinition()
		{
			DataColumn? retVal;
			if (DatabaseColumn == e_DatabaseMappableFields.DateTime)
				retVal = new DataColumn(DatabaseColumnName(_Dealer, DatabaseColumn), typeof(DateTime));
			else
				retVal = new DataColumn(DatabaseColumnName(_Dealer, DatabaseColumn), typeof(string));
			// Storing this map under the key "map" lets code holding only the DataColumn get back
			// the mapping that produced it.
			retVal.ExtendedProperties.Add("map", this);
			return retVal;
		}
		/// <summary>
		/// CallerMemberName fills prop with the calling setter's name, so each setter raises
		/// PropertyChanged for its own property without passing a string.
		/// </summary>
		void EventTrigger([CallerMemberName]string prop = "")
		{
			if (!string.IsNullOrWhiteSpace(prop))
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
		}
		/// <summary>
		/// Null or empty input is returned as is. With "ABCDEFG", start 2 and length 3 give "CDE",
		/// start 2 and length 10 clip to "CDEFG", and start 9 returns the whole string.
		/// </summary>
		string Trim(string? eval)
		{
			if (string.IsNullOrEmpty(eval) || TrimLength == 0)
				return eval;
			else
			{
				if (TrimStartIndex > eval.Length - 1)
					return eval;
				else
				{
					if (TrimStartIndex + TrimLength > eval.Length)
						return eval.Substring(TrimStartIndex);
					else
						return eval.Substring(TrimStartIndex, TrimLength);
				}

			}
		}
		public object? Eval(string? eval, out int errorMessageId, out string errorDetails)
		{
			if (DatabaseColumn == e_DatabaseMappableFields.DateTime)
			{
				try
				{
					eval = Trim(eval);
					// A blank cell or a missing format is not an error. It yields DateTime.Now
					// with error id -1.
					if (!string.IsNullOrWhiteSpace(eval) && !string.IsNullOrWhiteSpace(Format))
					{
						if (DateTime.TryParseExact(eval, Format, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime res))
						{
							errorMessageId = -1;
							errorDetails = "";
							return res;
						}
						else
						{
							// A parse failure still returns DateTime.Now, so the caller must check
							// errorMessageId to tell it from real data.
							errorMessageId = 3320;
							errorDetails = $"{eval} --> {Format}";
							return DateTime.Now;
						}
					}
					else
					{
						errorMessageId = -1;
						errorDetails = "";
						return DateTime.Now;
					}

				}
				catch (Exception ex)
				{
					errorMessageId = 3346;
					errorDetails = $"{ex.Message}";
					Logger.E(ex, "CSVMap.Eval DataTime");
					return DateTime.Now;
				}
			}
			else
			{
				try
				{
					eval = Trim(eval);
					errorMessageId = -1;
					errorDetails = "";

					// Values longer than the field's max length are cut down. With a max of 5,
					// "ABCDEFGH" is stored as "ABCDE", and an error id plus details are set
					// alongside the shortened value.
					if (eval?.Length > _MaxLengthDatabase)
					{
						errorMessageId = 3347;
						errorDetails = $"{Utility.Linefy(eval, 32)}' --> '{Utility.Linefy(eval.Remove(_MaxLengthDatabase))}'";
						eval = eval.Remove(_MaxLengthDatabase);
					}
					return eval;

				}
				catch (Exception ex)
				{
					errorMessageId = 3348;
					errorDetails = $"{ex.Message}";
					Logger.E(ex, "CSVMap.Eval string");
					return eval;
				}
			}
		}
		/// <summary>
		/// Five fields get localized header text, and every other field falls back to its enum
		/// name. The two boiler fields pass the dealer as a byte, or null when no dealer is set.
		/// </summary>
		public static string DatabaseColumnName(DEALER_ENUM? dealer, e_DatabaseMappableFields dbField)
		{
			switch (dbField)
			{
				case e_DatabaseMappableFields.DateTime: return AppRes.Instance[(int)AppRes.ID.THS_ThsDate];
				case e_DatabaseMappableFields.ClientNameOrCompany: return LangConsts.Name;
				case e_DatabaseMappableFields.ClientSurnameOrContact: return LangConsts.Surname;
				case e_DatabaseMappableFields.BoilerModel: return LangConsts.Burner(dealer == null ? null : (byte)dealer.Value);
				case e_DatabaseMappableFields.BoilerAddress: return LangConsts.BurnerAddress(dealer == null ? null : (byte)dealer.Value);
				default: return dbField.ToString();

			}
		}
	}
}
