/*
 * Adapts a protobuf DiaSensorDetails message to the SensorLib interface by reading sensor
 * attributes from its detail list, where each entry is picked by its numeric TipoSensorDetail
 * code. Text properties take the first matching entry's Value and fall back to "---" when the
 * list, the entry or the value is missing. Byte conversion goes through the protobuf parser and
 * serializer.
 */
using System.Linq;
using EllaLio.Core.Data.Analyzer;
using Google.Protobuf;
using sw.j1grpc;

namespace MITEVEX.J1Comm.Data
{
    public class J1Sensor:SensorLib
    {
        uint _id;
        DiaSensorDetails _sensorDetails;
        private J1Sensor()
        {
            _sensorDetails = new DiaSensorDetails();
        }
        public J1Sensor(uint id,DiaSensorDetails sensorDetails)
        {
            _id = id;
            _sensorDetails = new DiaSensorDetails(sensorDetails);
        }
        /// <summary>
        /// The id stays 0 here, so sensors built from bytes report position 0; malformed bytes make
        /// the protobuf parser throw.
        /// </summary>
        public J1Sensor(byte[]raw)
        {
            _sensorDetails = DiaSensorDetails.Parser.ParseFrom(raw);
        }

        public static J1Sensor FromEmpty()
        {
            return new J1Sensor();
        }
        public override bool Enabled { get => true; set { } }
        /// <summary>
        /// The cast keeps only the low byte, so id 257 reports position 1.
        /// </summary>
        public override byte PositionVolatile1Based => (byte)_id;
        public override string GasDescription => _sensorDetails?.List?.Where(d=>d.TipoSensorDetail==3)?.FirstOrDefault()?.Value ?? "---";
        public override string NameOrDefault => _sensorDetails?.List?.Where(d=>d.TipoSensorDetail==2)?.FirstOrDefault()?.Value ?? "---";
        public override string Range
        {
            get
            {
                var range = _sensorDetails?.List?.Where(d=>d.TipoSensorDetail==14)?.FirstOrDefault()?.Value;
                if(string.IsNullOrWhiteSpace(range))
                {
                    // Code 14 wins, and code 6 is used only when code 14 is absent or whitespace.
                    range = _sensorDetails?.List?.Where(d=>d.TipoSensorDetail==6)?.FirstOrDefault()?.Value;
                }
                return string.IsNullOrWhiteSpace(range) ? "---" : range;
            }
        }
        public override string SerialNumManufact {
            get
            {
                var sn = _sensorDetails?.List?.Where(d=>d.TipoSensorDetail==4)?.FirstOrDefault()?.Value;
                if(string.IsNullOrWhiteSpace(sn))
                {
                    return "---";
                }
                // Numeric serials lose leading zeros, so "000123" becomes "123", while non-numeric
                // ones pass through unchanged.
                if(ulong.TryParse(sn,out ulong parsedSn))
                {
                    return parsedSn.ToString();
                }
                return sn;
            }
        }


        public override bool Linearizable => false;
        public override bool IR => false;

        public override byte[] ToRawByte()
        {
            return _sensorDetails?.ToByteArray();
        }

        public override SensorLib Copy()
        {
            return new J1Sensor(_id, _sensorDetails);
        }
    }
}
