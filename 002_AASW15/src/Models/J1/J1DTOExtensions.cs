/*
 * Converts between the gRPC messages Cliente, Sito, Intervento and Analysis and the local table
 * models TabCustomer, TabSito, TabIntervento and TabSample, in both directions. Text held in
 * protobuf ByteString fields is decoded and encoded as UTF-8, and on the way out a null string
 * becomes an empty byte string. Parent ids (the client of a site, the site of an intervention) are
 * taken from the caller's argument, not from the table object. Dates pass through
 * Utility.DateTimeFromJ1 and Utility.DateTimeToJ1 in matching pairs.
 */
using EllaLio.Core.Data.Analyzer;
using AASW15.Models.Charts;
using Google.Protobuf;
using MITEVEX.J1Comm.Data;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System.Text;
using sw.j1grpc;
using System;
using System.Collections.Generic;
using Analysis = sw.j1grpc.Analysis;

namespace AASW15.Models.J1
{
    public static class J1DTOExtensions
    {
        #region Cliente

        /// <summary>
        /// Builds a J1 customer from the message fields alone, with VersionRecord 1, and then
        /// empties Fuels, Sensors and AnalysesAvailable so the result starts with none of them
        /// whatever the constructor set.
        /// </summary>
        public static TabCustomer ToTabCustomerFromEmtpy(this Cliente customer, DateTime date)
        {
            // The date goes both to the constructor and to the Date property, so Date equals the
            // argument either way.
            var result = new TabCustomer(date)
            {
                Family = EllaLio.Core.Data.Analyzer.e_AnalyzerType.J1,
                Date = date,
                J1IdCliente = customer.ClienteId,
                Name = Encoding.UTF8.GetString(customer.Ragionesociale.ToByteArray()),
                Contact = Encoding.UTF8.GetString(customer.Referente.ToByteArray()),
                Address = Encoding.UTF8.GetString(customer.Address.ToByteArray()),
                Zip = Encoding.UTF8.GetString(customer.Postal.ToByteArray()),
                City = Encoding.UTF8.GetString(customer.City.ToByteArray()),
                StateProvince = Encoding.UTF8.GetString(customer.State.ToByteArray()),
                Country = Encoding.UTF8.GetString(customer.Country.ToByteArray()),
                Phone = Encoding.UTF8.GetString(customer.Telefono.ToByteArray()),
                Email = Encoding.UTF8.GetString(customer.Email.ToByteArray()),
                Notes = Encoding.UTF8.GetString(customer.Note.ToByteArray()),
                VersionRecord = 1
            };
            result.Fuels.Clear();
            result.Sensors.Clear();
            result.AnalysesAvailable = ANALYSIS_AVAIL_ENUM.None;

            return result;
        }

        public static TabCustomer ToTabCustomer(
            this Cliente customer, DateTime date, string analyzerModel, string analyzerSerialNum,
            List<SensorLib> sensors, List<FuelLib> fuels, byte altitudeMU, IEnumerable<AnalysisDataElement>? analysesList)
        {
            // Order matters: the plain message fields are copied first, then ToJ1Populate receives
            // the analyzer model and serial, sensors, fuels, altitude unit and the analyses list,
            // which may be null.
            var result = customer.ToTabCustomerFromEmtpy(date);
            result.ToJ1Populate(analyzerModel, analyzerSerialNum, sensors, fuels, altitudeMU, analysesList);

            return result;
        }

        public static Cliente ToCliente(this TabCustomer c)
        {
            // Every text field is re-encoded as UTF-8 bytes; a null property is sent as an empty
            // ByteString, so the decoding methods read it back as "" rather than null.
            return new Cliente
            {
                ClienteId = c.J1IdCliente,
                Ragionesociale = ByteString.CopyFrom(Encoding.UTF8.GetBytes(c.Name ?? "")),
                Referente = ByteString.CopyFrom(Encoding.UTF8.GetBytes(c.Contact ?? "")),
                Address = ByteString.CopyFrom(Encoding.UTF8.GetBytes(c.Address ?? "")),
                Postal = ByteString.CopyFrom(Encoding.UTF8.GetBytes(c.Zip ?? "")),
                City = ByteString.CopyFrom(Encoding.UTF8.GetBytes(c.City ?? "")),
                State = ByteString.CopyFrom(Encoding.UTF8.GetBytes(c.StateProvince ?? "")),
                Country = ByteString.CopyFrom(Encoding.UTF8.GetBytes(c.Country ?? "")),
                Telefono = ByteString.CopyFrom(Encoding.UTF8.GetBytes(c.Phone ?? "")),
                Email = ByteString.CopyFrom(Encoding.UTF8.GetBytes(c.Email ?? "")),
                Note = ByteString.CopyFrom(Encoding.UTF8.GetBytes(c.Notes ?? ""))
            };
        }

        #endregion

        #region Sito

        /// <summary>
        /// Only J1IdSito links the result to the device record; Id and Customer keep their
        /// defaults, so the caller must set the owning customer before saving.
        /// </summary>
        public static TabSito ToTabSito(this Sito site)
        {
            return new TabSito()
            {
                J1IdSito = site.SitoId,
                Tag = Encoding.UTF8.GetString(site.Nomegeneratore.ToByteArray()),
                Manufacturer = Encoding.UTF8.GetString(site.ManufacturerEquip.ToByteArray()),
                Model = Encoding.UTF8.GetString(site.ModelEquip.ToByteArray()),
                SerialNumber = Encoding.UTF8.GetString(site.SerialEquip.ToByteArray()),
                Power = Encoding.UTF8.GetString(site.Potenzageneratore.ToByteArray()),
                Type = Encoding.UTF8.GetString(site.Tipogeneratore.ToByteArray()),
                Notes = Encoding.UTF8.GetString(site.Note.ToByteArray()),
            };
        }

        /// <summary>
        /// The client id comes from the argument and not from tabSito.Customer, so the caller
        /// decides which J1 client the site belongs to.
        /// </summary>
        public static Sito ToSito(this TabSito tabSito, uint j1ClienteId)
        {
            return new Sito
            {
                SitoId = tabSito.J1IdSito,
                ClienteId = j1ClienteId,
                Nomegeneratore = ByteString.CopyFrom(Encoding.UTF8.GetBytes(tabSito.Tag??"")),
                ManufacturerEquip = ByteString.CopyFrom(Encoding.UTF8.GetBytes(tabSito.Manufacturer??"")),
                ModelEquip = ByteString.CopyFrom(Encoding.UTF8.GetBytes(tabSito.Model??"")),
                SerialEquip = ByteString.CopyFrom(Encoding.UTF8.GetBytes(tabSito.SerialNumber??"")),
                Potenzageneratore = ByteString.CopyFrom(Encoding.UTF8.GetBytes(tabSito.Power??"")),
                Tipogeneratore = ByteString.CopyFrom(Encoding.UTF8.GetBytes(tabSito.Type??"")),
                Note = ByteString.CopyFrom(Encoding.UTF8.GetBytes(tabSito.Notes??"")),
            };
        }

        #endregion

        #region Intervento

        /// <summary>
        /// The altitude unit is not in the message, so the caller supplies it. The fuel is kept as
        /// its raw struct bytes, and the cast to DataloggerMode keeps any integer that arrives,
        /// even one with no named member.
        /// </summary>
        public static TabIntervento ToTabIntervento(this Intervento inter, int altitudeMU)
        {
            return new TabIntervento()
            {
                J1IdIntervento = inter.InterventoId,
                Date = Utility.DateTimeFromJ1(inter.Dataora),
                Operator = Encoding.UTF8.GetString(inter.Nomeoperatore.ToByteArray()),
                FuelRaw = inter.CombustibileStruct.ToByteArray(),
                DataloggerMode = (DataloggerMode)inter.Modalita,
                Altitude = inter.Altitude,
                AltitudeMU = altitudeMU,
                RhAir = inter.Rhair,
                Notes = Encoding.UTF8.GetString(inter.Note.ToByteArray()),
            };
        }

        public static Intervento ToIntervento(this TabIntervento tabIntervento, uint j1SitoId)
        {
            return new Intervento
            {
                InterventoId = tabIntervento.J1IdIntervento,
                SitoId = j1SitoId,
                Dataora = Utility.DateTimeToJ1(tabIntervento.Date),
                Nomeoperatore = ByteString.CopyFrom(Encoding.UTF8.GetBytes(tabIntervento.Operator??"")),
                CombustibileId = ((FuelLib)new J1Fuel(tabIntervento.FuelRaw)).Number,
                CombustibileStruct = ByteString.CopyFrom(tabIntervento.FuelRaw),
                Modalita = (int)tabIntervento.DataloggerMode,
                Altitude = tabIntervento.Altitude,
                Rhair = tabIntervento.RhAir,
                Note = ByteString.CopyFrom(Encoding.UTF8.GetBytes(tabIntervento.Notes??"")),
            };
        }

        #endregion

        #region Analysis

        /// <summary>
        /// Marks the sample as J1 family with VersionSample 1; the uint Tipo goes through int to
        /// become AnalysisType, and the raw Strct bytes are kept unparsed in RawData.
        /// </summary>
        public static TabSample ToTabSample(this Analysis ana)
        {
            return new TabSample()
            {
                J1IdAnalysis = ana.AnalysisId,
                J1IdIntervento = ana.InterventoId,
                Family = EllaLio.Core.Data.Analyzer.e_AnalyzerType.J1,
                Number = ana.Numero,
                Date = Utility.DateTimeFromJ1(ana.Dataora),
                RawData = ana.Strct.ToByteArray(),
                VersionSample = 1,
                Notes = Encoding.UTF8.GetString(ana.Usernotes.ToByteArray()),
                J1Type = (AnalysisType)(int)ana.Tipo,
                J1Report = Encoding.UTF8.GetString(ana.Report.ToByteArray())
            };
        }

        /// <summary>
        /// Family and VersionSample are not sent back; J1Type goes through int to uint, reversing
        /// the cast in ToTabSample.
        /// </summary>
        public static Analysis ToSample(this TabSample tabSample)
        {
            return new Analysis()
            {
                AnalysisId = tabSample.J1IdAnalysis,
                InterventoId = tabSample.J1IdIntervento,
                Numero = tabSample.Number,
                Dataora = Utility.DateTimeToJ1(tabSample.Date),
                Strct = ByteString.CopyFrom(tabSample.RawData),
                Usernotes = ByteString.CopyFrom(Encoding.UTF8.GetBytes(tabSample.Notes??"")),
                Tipo = (uint)(int)tabSample.J1Type,
                Report = ByteString.CopyFrom(Encoding.UTF8.GetBytes(tabSample.J1Report??""))
            };
        }

        #endregion
    }
}
