/*
 * Adapts a gRPC Fuel message to the FuelLib interface. Most properties read and write the
 * message's fields directly, converting between decimal and the message's float fields. Pattern,
 * Version and A2 are held only in this wrapper, so ToRawByte and Copy do not carry them. Instances
 * come from an existing message (cloned), from serialized bytes, or from FromEmpty.
 */
using EllaLio.Core.Data.Analyzer;
using Google.Protobuf;
using sw.j1grpc;
using Fuel = sw.j1grpc.Fuel;
using System;

namespace MITEVEX.J1Comm.Data
{
    public class J1Fuel : FuelLib
    {
        /// <summary>
        /// Backing message. Every mapped property and the serialized form come from it.
        /// </summary>
        Fuel _fuel;

        public Fuel GrpcFuel => _fuel;

        private J1Fuel()
        {
            // A fresh message has Fisso 0, so an empty fuel starts out Editable.
            _fuel = new Fuel();
        }

        public J1Fuel(Fuel fuel)
        {
            // The copy constructor clones the message, so later edits do not reach the caller's
            // Fuel.
            _fuel = new Fuel(fuel);
        }

        public J1Fuel(byte[] raw)
        {
            _fuel = Fuel.Parser.ParseFrom(raw);
        }

        public static J1Fuel FromEmpty()
        {
            return new J1Fuel();
        }

        public override bool IsEmpty => false;

        /// <summary>
        /// Only fuels whose Fisso field is 0 can be edited. Any non-zero value locks the fuel.
        /// </summary>
        public override bool Editable => _fuel.Fisso == 0;

        /// <summary>
        /// This auto-property is not part of the message, so it is lost after ToRawByte or Copy.
        /// </summary>
        public override byte Pattern { get; set; }

        public override byte Version { get; set; }

        public override uint Number
        {
            get { return _fuel.FuelId; }
            set { _fuel.FuelId = value; }
        }

        public override string Name
        {
            get { return _fuel.Nome; }
            set { _fuel.Nome = value; }
        }

        public override decimal A1
        {
            get { return (decimal)_fuel.A1; }
            // The value is narrowed to float, so precision is lost. For example, 0.123456789 is
            // stored as roughly 0.12345679.
            set { _fuel.A1 = (float)value; }
        }

        public override decimal A2 { get; set; }

        public override decimal B
        {
            get { return (decimal)_fuel.B; }
            set { _fuel.B = (float)value; }
        }

        public override decimal CO2t
        {
            get { return (decimal)_fuel.Co2T; }
            set { _fuel.Co2T = (float)value; }
        }

        public override decimal LHV
        {
            get { return (decimal)_fuel.Lhv; }
            set { _fuel.Lhv = (float)value; }
        }

        public override decimal HHV
        {
            get { return (decimal)_fuel.Hhv; }
            set { _fuel.Hhv = (float)value; }
        }

        public override decimal MAir
        {
            get { return (decimal)_fuel.Mair; }
            set { _fuel.Mair = (float)value; }
        }

        public override decimal MH2O
        {
            get { return (decimal)_fuel.Mh2O; }
            set { _fuel.Mh2O = (float)value; }
        }

        public override decimal VgasDry
        {
            get { return (decimal)_fuel.Vdrygas; }
            set { _fuel.Vdrygas = (float)value; }
        }

        public override decimal Rho
        {
            get { return (decimal)_fuel.Rho; }
            set { _fuel.Rho = (float)value; }
        }

        public override COMB_PHASE_ENUM Phase
        {
            // The uint is truncated to a byte before the enum cast, so a stored phase of 258 reads
            // back as 2.
            get { return (COMB_PHASE_ENUM)(byte)_fuel.Phase; }
            set { _fuel.Phase = (uint)value; }
        }

        public override byte[] ToRawByte()
        {
            return _fuel?.ToByteArray();
        }

        public override FuelLib Copy()
        {
            // Only the message is cloned. Pattern, Version and A2 revert to their defaults in the
            // copy.
            return new J1Fuel(_fuel);
        }
    }
}
