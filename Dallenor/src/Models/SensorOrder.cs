/*
 * Records one sensor's position and visibility in an ordered list. The three-argument constructor
 * leaves Id null.
 */
using System;
namespace Dallenor.Models
{
    public class SensorOrder
    {
        public String Id { get; set; }
        public int SensorId { get; set; }
        public int Order { get; set; }
        public Boolean Visible { get; set; }

        public SensorOrder()
        {
        }

        public SensorOrder(int sensorId, int order, bool visible)
        {
            SensorId = sensorId;
            Order = order;
            Visible = visible;
        }
    }
}
