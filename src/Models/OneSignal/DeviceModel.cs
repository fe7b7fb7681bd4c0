/*
 * Holds a device's playerID and two flags, tokenValido and status, as settable properties.
 */
namespace JaldeRia.Models.OneSignal
{
    public class DeviceModel
    {
        public DeviceModel()
        {

        }


        public string playerID { get; set; }

        public bool tokenValido { get; set; }

        public bool status { get; set; }
    }
}
