/*
 * Design-time sensor list. Each SENSOR_DATA struct is serialized to raw bytes, and a Sensor is
 * constructed from each byte array, which gives the designer eleven entries.
 */
using EllaLio.Core.Data.Analyzer;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System.Collections.ObjectModel;

namespace AASW17.DesignData
{
    public class SensorsViewModelDD : BaseViewModelDD
    {


        private ObservableCollection<SensorLib> _Sensors;
        private SensorLib _SensorSelected;

        public SensorsViewModelDD()
        {
            // Any exception is swallowed. Entries added before the failure remain, and _Sensors
            // stays null if the failure comes before the collection is created.
            try
            {
                base.HeaderText = LanguageManager.Instance[150, false];

                _Sensors = new ObservableCollection<SensorLib>();
                // This loop adds ten entries whose enum values step with i. For example, i = 3
                // gives type 14, sensor_name 3 and gas 3.
                for (int i = 0; i < 10; i++)
                {

                    var dataSensor = new DataStructs.SENSOR_DATA
                    {
                        type = (MEAS_TYPE_ENUM)(11 + i),
                        id = { sensor_name = (SENS_NAME_ENUM)(i), gas = (SENS_GAS_TYPE_ENUM)(i) },
                    };
                    byte[] bytes = Utility.ToRawByte(dataSensor, 0, 0);

                    _Sensors.Add(new Sensor(bytes));
                }
                // After the loop, one more entry is added with the fixed values type 36,
                // sensor_name 40 and gas 6.
                var dataHum = new DataStructs.SENSOR_DATA
                {
                    type = (MEAS_TYPE_ENUM)(36),
                    id = { sensor_name = (SENS_NAME_ENUM)(40), gas = (SENS_GAS_TYPE_ENUM)(6) },
                };
                byte[] bytesHum = Utility.ToRawByte(dataHum, 0, 0);

                _Sensors.Add(new Sensor(bytesHum));

            }
            catch { }
        }

        public ObservableCollection<SensorLib> Sensors => _Sensors;
        public SensorLib SensorSelected { get => _SensorSelected; set => _SensorSelected = value; }
    }
}
