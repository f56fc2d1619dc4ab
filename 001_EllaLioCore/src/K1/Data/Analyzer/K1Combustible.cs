using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Utils;
using System;
using static EllaLio.Core.K1.K1DataStructs;

namespace EllaLio.Core.K1.Data.Analyzer
{
	/// <summary>
	/// Represent the Combustible object for K1
	///</summary>
	public class K1Combustible : FuelLib
	{
		/// <summary>
		/// Represent the raw message received from the analyzer
		///</summary>
		COMBUSTIBLE _Instance;

		/// <summary>
		/// A reference to the raw message received from the analyzer
		///</summary>
		public COMBUSTIBLE Instance => this._Instance;

		/// <summary>
		/// The setter writes the value into the raw name buffer with a limit of 255.
		/// </summary>
		public override string Name
		{
			set
			{
				value.SetString4Class(this._Instance.name, 255);
			}
			get { return this._Instance.name.GetString4Class(); }
		}
		public override uint Number
		{
			// A fuel's number is fixed by its raw record and cannot be changed through this
			// property.
			set => throw new NotSupportedException();
			// Only the low byte of the raw number is returned.
			get { return (byte)this._Instance.number; }
		}
		public override COMB_PHASE_ENUM Phase
		{
			set
			{
				this._Instance.phase = value;
			}
			get { return this._Instance.phase; }
		}

		/// <summary>
		/// The K1 raw record exposes no combustion coefficients through this class; every one of
		/// these members throws.
		/// </summary>
		public override decimal A1 { set => throw new NotSupportedException(); get => throw new NotSupportedException(); }
		public override decimal A2 { set => throw new NotSupportedException(); get => throw new NotSupportedException(); }
		public override decimal B { set => throw new NotSupportedException(); get => throw new NotSupportedException(); }
		public override decimal CO2t { set => throw new NotSupportedException(); get => throw new NotSupportedException(); }
		public override decimal LHV { set => throw new NotSupportedException(); get => throw new NotSupportedException(); }
		public override decimal HHV { set => throw new NotSupportedException(); get => throw new NotSupportedException(); }
		public override decimal MAir { set => throw new NotSupportedException(); get => throw new NotSupportedException(); }
		public override decimal MH2O { set => throw new NotSupportedException(); get => throw new NotSupportedException(); }
		public override decimal VgasDry { set => throw new NotSupportedException(); get => throw new NotSupportedException(); }
		public override decimal Rho { set => throw new NotSupportedException(); get => throw new NotSupportedException(); }
		public override byte Version { set => throw new NotSupportedException(); get => throw new NotSupportedException(); }
		public override bool Editable { get => throw new NotSupportedException(); }
		public override bool IsEmpty => throw new NotSupportedException();
		public override byte Pattern { set => throw new NotSupportedException(); get => throw new NotSupportedException(); }

		/// <summary>
		/// Create an instance from raw data
		///</summary>
		public K1Combustible(byte[] rawData) => this._Instance = this.FromRawByte<COMBUSTIBLE>(rawData);

		/// <summary>
		/// Builds a fuel from a zeroed 128-byte raw record. This relies on COMBUSTIBLE fitting in
		/// 128 bytes, and the number is written directly into the raw record.
		/// </summary>
		public static K1Combustible FromEmpty(byte number)
		{
			var fuel = new K1Combustible(new byte[128]);
			fuel._Instance.number = (CombustibleEnum)number;
			return fuel;
		}

		/// <summary>
		/// To Raw
		///</summary>
		public override byte[] ToRawByte() => this.ToRawByte<COMBUSTIBLE>(this._Instance);

		/// <summary>
		/// Make a copy
		///</summary>
		public override FuelLib Copy() => new K1Combustible(this.ToRawByte());
	}
}
