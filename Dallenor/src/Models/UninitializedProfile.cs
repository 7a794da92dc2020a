/*
 * A Profile subtype that adds nothing and is built from a Sensor.
 */
namespace Dallenor.Models
{
    public class UninitializedProfile : Profile
    {
        public UninitializedProfile(Sensor sensor) : base(sensor)
        {
        }
    }
}
