/*
 * Declares sending a light-data sequence given as a list of integers.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dallenor.LightProtocol
{
    public interface ILightDataSender
    {
        Task SendAsync(List<int> sequence);
    }
}
